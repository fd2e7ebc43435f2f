#!/usr/bin/env python3
"""Stand-in for the two outside servers that the console program (src/Sybetro) calls:
`settings` (GET /products/upload-server) and `api` (GET /sybetro/upload-sales).

One server plays both hosts. It listens on 127.0.0.1 only, on the port given as argv[1]
(default 8080). The program reaches it as an HTTP proxy:
    python3 stubs/servers.py 8080
    http_proxy=http://127.0.0.1:8080 PATH=$PWD/stubs:$PATH dotnet src/Sybetro/bin/Debug/net10.0/Sybetro.dll
so requests arrive in proxy form (`GET http://settings/products/upload-server HTTP/1.1`,
`Host: settings`); the host is taken from the absolute URL or else the Host header.
Each answer is a small JSON body built from what it has recorded (how many of that request
it has served, and when the last one was). Anything else gets 404. Requests are served on
their own threads, since both timers of the program fire at the same moment.
"""
import json
import sys
import threading
from datetime import datetime
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit

ROUTES = {("settings", "/products/upload-server"), ("api", "/sybetro/upload-sales")}
served = {}  # (host, path) -> {"count": n, "last": iso time}
lock = threading.Lock()


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_GET(self):
        url = urlsplit(self.path)
        host = url.hostname or (self.headers.get("Host") or "").split(":")[0]
        host, path = host.lower(), url.path or "/"
        now = datetime.now().isoformat(timespec="seconds")
        if (host, path) in ROUTES:
            with lock:
                seen = served.setdefault((host, path), {"count": 0, "last": None})
                body = {"host": host, "path": path, "served": seen["count"] + 1,
                        "previous": seen["last"], "time": now}
                seen["count"], seen["last"] = seen["count"] + 1, now
            status, data = 200, json.dumps(body).encode()
        else:
            status, data = 404, json.dumps({"error": "not found", "host": host, "path": path}).encode()
        with lock:  # one whole line per request, even when two arrive together
            sys.stdout.write(f"{now} GET {host} {path} -> {status}\n")
            sys.stdout.flush()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, format, *args):
        pass  # one line per request is printed in do_GET


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
    server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    server.daemon_threads = True
    print(f"stand-in servers (settings, api) on 127.0.0.1:{port}", flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
