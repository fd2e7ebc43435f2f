#!/usr/bin/env python3
"""Make the game's blank placeholder audio in the XACT layout that MonoGame reads.

mgcb (MonoGame's content builder) has no XACT importer, so the three files that
MonoGame's AudioEngine, WaveBank and SoundBank classes open at run time are
written here directly, with the Python 3 standard library only:

    audio.xgs        global settings: the audio categories
    Wave Bank.xwb    in-memory wave bank: silent 16-bit mono PCM, 22050 Hz
    Sound Bank.xsb   one simple cue per name the game asks for

All the sound is silence (placeholders); nothing loops. "track" and "track2"
last 2 s, every effect 0.2 s. The layout is the one MonoGame 3.8.3's XACT
readers were seen to accept: the offsets and record sizes written below.

Run from the repository root:

    python3 src/Content/Audio/make_xact.py

It writes the three files next to itself, replacing any that are there.
The output is the same on every run (no time stamps).
"""

import os
import struct

HERE = os.path.dirname(os.path.abspath(__file__))

# The bank name in the .xwb must equal the wave bank name in the .xsb.
WAVE_BANK_NAME = "Wave Bank"
SOUND_BANK_NAME = "Sound Bank"

# Categories, in file order (a sound refers to one by its index).
# XACT's own three come first ("Global", "Default", "Music"); MonoGame
# gives them no special meaning but keeps them if a project expects them.
# (name, parent index or None, visibility flags: 1 background music, 2 public)
CATEGORIES = [
    ("Global", None, 0x02),
    ("Default", 0, 0x02),
    ("Music", 0, 0x03),
    ("Puzzle", 0, 0x02),  # the game's music; it calls SetVolume on it
    ("Sonar", 0, 0x02),
]
CATEGORY_INDEX = {name: i for i, (name, _, _) in enumerate(CATEGORIES)}

RATE = 22050
# Waves, in file order: (label, seconds). Shared by the cues below.
WAVES = [
    ("music", 2.0),
    ("effect", 0.2),
]
WAVE_INDEX = {label: i for i, (label, _) in enumerate(WAVES)}

# Cues, case-sensitive, as the game names them: (name, category, wave).
CUES = [
    ("track", "Puzzle", "music"),
    ("track2", "Puzzle", "music"),
    ("sonar", "Sonar", "effect"),
    ("supersonar", "Sonar", "effect"),
    ("explosion", "Default", "effect"),
    ("nosonar_trap", "Default", "effect"),
    ("inversetrap", "Default", "effect"),
    ("ice", "Default", "effect"),
    ("teleporter", "Default", "effect"),
    ("helper", "Default", "effect"),
    ("helperdisconnect", "Default", "effect"),
    ("SuperSonarPowerUp", "Default", "effect"),
    ("killsonar", "Default", "effect"),
    ("superspeed", "Default", "effect"),
    ("invincibility", "Default", "effect"),
    ("freezesonar", "Default", "effect"),
]

VOLUME_0DB = 0xB4  # XACT's volume byte for about 0 dB
NONE32 = 0xFFFFFFFF  # offset of a table that is not present


def fixed_name(name, size=64):
    data = name.encode("ascii")
    assert len(data) < size
    return data + b"\0" * (size - len(data))


def write_xgs(path):
    """Global settings: categories only (no variables, curves or DSP)."""
    header_size = 77
    names = b"".join(n.encode("ascii") + b"\0" for n, _, _ in CATEGORIES)
    cats_offset = header_size
    cats = b""
    for _, parent, visibility in CATEGORIES:
        cats += struct.pack(
            "<BHHBHBB",
            0xFF,  # max instances: unlimited
            0,  # fade in, ms
            0,  # fade out, ms
            0,  # instance flags (crossfade type, max instance behaviour)
            0xFFFF if parent is None else parent,
            VOLUME_0DB,
            visibility,
        )
    assert len(cats) == 10 * len(CATEGORIES)
    names_offset = cats_offset + len(cats)
    vars_offset = names_offset + len(names)  # empty table
    header = struct.pack(
        "<4sHHHIIB",
        b"XGSF",
        45,  # tool version
        42,  # format version
        0,  # crc (not checked)
        0,  # last modified, low
        0,  # last modified, high
        1,  # platform
    )
    header += struct.pack(
        "<HHHHHHH",
        len(CATEGORIES),  # 19
        0,  # 21 variables
        0,  # 23
        0,  # 25
        0,  # 27 RPC curves
        0,  # 29 DSP presets (must be 0)
        0,  # 31 DSP parameters
    )
    header += struct.pack(
        "<11I",
        cats_offset,  # 33
        vars_offset,  # 37
        NONE32,  # 41
        NONE32,  # 45 category name index
        NONE32,  # 49
        NONE32,  # 53 variable name index
        names_offset,  # 57 category names
        vars_offset,  # 61 variable names (none)
        NONE32,  # 65 RPC curves
        NONE32,  # 69 DSP presets
        NONE32,  # 73 DSP parameters
    )
    assert len(header) == header_size
    with open(path, "wb") as f:
        f.write(header + cats + names)


def write_xwb(path):
    """In-memory (non-streaming, non-compact) wave bank of silent PCM waves."""
    version, header_version = 46, 44
    alignment = 4
    channels, bytes_per_sample = 1, 2
    block_align = channels * bytes_per_sample
    fmt = (
        0  # codec: PCM
        | (channels << 2)
        | (RATE << 5)
        | (block_align << 23)
        | (1 << 31)  # 16-bit samples
    )

    header_size = 4 + 4 + 4 + 5 * 8
    bank_offset, bank_size = header_size, 96
    meta_offset, meta_size = bank_offset + bank_size, 24 * len(WAVES)
    data_offset = meta_offset + meta_size
    data_offset += -data_offset % 2048  # wave data on a sector boundary

    entries = b""
    data = b""
    for _, seconds in WAVES:
        samples = int(round(seconds * RATE))
        length = samples * block_align
        data += b"\0" * (-len(data) % alignment)
        entries += struct.pack(
            "<IIIIII",
            samples << 4,  # duration in samples, flags in the low 4 bits
            fmt,
            len(data),  # offset within the wave data
            length,
            0,  # loop start: no loop
            0,  # loop length: no loop
        )
        data += b"\0" * length  # silence

    header = struct.pack("<4sII", b"WBND", version, header_version)
    segments = [
        (bank_offset, bank_size),
        (meta_offset, meta_size),
        (0, 0),  # seek tables
        (0, 0),  # entry names
        (data_offset, len(data)),
    ]
    for offset, length in segments:
        header += struct.pack("<II", offset, length)
    assert len(header) == header_size

    bank = struct.pack("<II", 0, len(WAVES))  # flags 0: in-memory bank
    bank += fixed_name(WAVE_BANK_NAME)
    bank += struct.pack("<IIIIQ", 24, 64, alignment, 0, 0)
    assert len(bank) == bank_size

    out = header + bank + entries
    out += b"\0" * (data_offset - len(out))
    with open(path, "wb") as f:
        f.write(out + data)


def write_xsb(path):
    """Sound bank: one simple cue, with one simple sound, per name."""
    header_size = 74
    names_table = b"".join(n.encode("ascii") + b"\0" for n, _, _ in CUES)

    bank_name_offset = header_size  # the sound bank's own name, 64 bytes
    wave_bank_names_offset = bank_name_offset + 64
    simple_cues_offset = wave_bank_names_offset + 64
    sounds_offset = simple_cues_offset + 5 * len(CUES)
    cue_names_offset = sounds_offset + 12 * len(CUES)

    cues = b""
    sounds = b""
    for i, (_, category, wave) in enumerate(CUES):
        cues += struct.pack("<BI", 0, sounds_offset + 12 * i)
        sounds += struct.pack(
            "<BHBhBHHB",
            0,  # flags: simple sound, no RPC, no DSP
            CATEGORY_INDEX[category],
            VOLUME_0DB,
            0,  # pitch
            0,  # priority
            12,  # entry length
            WAVE_INDEX[wave],
            0,  # wave bank index
        )

    header = struct.pack(
        "<4sHHHIIB",
        b"SDBK",
        46,  # tool version
        43,  # format version
        0,  # crc (not checked)
        0,  # last modified, low
        0,  # last modified, high
        1,  # platform
    )
    header += struct.pack(
        "<HHHHBHHH",
        len(CUES),  # 19 simple cues
        0,  # 21 complex cues
        0,  # 23
        len(CUES),  # 25 total cues
        1,  # 27 wave banks
        len(CUES),  # 28 sounds
        len(names_table),  # 30 cue name table length
        0,  # 32
    )
    header += struct.pack(
        "<10I",
        simple_cues_offset,  # 34
        NONE32,  # 38 complex cues
        cue_names_offset,  # 42
        NONE32,  # 46
        NONE32,  # 50 variation tables
        NONE32,  # 54
        wave_bank_names_offset,  # 58
        NONE32,  # 62 cue name hash table
        NONE32,  # 66 cue name hash values
        sounds_offset,  # 70
    )
    assert len(header) == header_size

    out = header + fixed_name(SOUND_BANK_NAME) + fixed_name(WAVE_BANK_NAME)
    assert len(out) == simple_cues_offset
    out += cues + sounds + names_table
    with open(path, "wb") as f:
        f.write(out)


def main():
    write_xgs(os.path.join(HERE, "audio.xgs"))
    write_xwb(os.path.join(HERE, "Wave Bank.xwb"))
    write_xsb(os.path.join(HERE, "Sound Bank.xsb"))


if __name__ == "__main__":
    main()
