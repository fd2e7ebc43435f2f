#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace SYBETRO
{
    /// <summary>
    /// Draws coloured lines in screen space with the built-in BasicEffect. Lines are gathered
    /// between Begin and End and drawn in one call at End.
    /// </summary>
    class LineBatch
    {
        #region Fields

        GraphicsDevice graphicsDevice;
        BasicEffect effect;
        List<VertexPositionColor> vertices = new List<VertexPositionColor>();

        #endregion

        #region Initialization

        public LineBatch(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;

            effect = new BasicEffect(graphicsDevice);
            effect.VertexColorEnabled = true;
            effect.TextureEnabled = false;
            effect.LightingEnabled = false;
        }

        /// <summary>
        /// Sets the projection from screen pixels to the viewport.
        /// </summary>
        public void SetProjection(Matrix projection)
        {
            effect.Projection = projection;
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Starts a new batch of lines.
        /// </summary>
        public void Begin()
        {
            vertices.Clear();
        }

        /// <summary>
        /// Adds one line from start to end in the given colour.
        /// </summary>
        public void DrawLine(Vector2 start, Vector2 end, Color color)
        {
            vertices.Add(new VertexPositionColor(new Vector3(start, 0), color));
            vertices.Add(new VertexPositionColor(new Vector3(end, 0), color));
        }

        /// <summary>
        /// Draws every line added since Begin, blending their colours over the picture.
        /// </summary>
        public void End()
        {
            if (vertices.Count == 0)
                return;

            graphicsDevice.BlendState = BlendState.NonPremultiplied;
            graphicsDevice.DepthStencilState = DepthStencilState.None;
            graphicsDevice.RasterizerState = RasterizerState.CullNone;

            effect.CurrentTechnique.Passes[0].Apply();
            graphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, vertices.ToArray(), 0, vertices.Count / 2);
        }

        #endregion
    }
}
