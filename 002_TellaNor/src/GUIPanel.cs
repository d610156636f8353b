/*
 * Draws a nine-slice panel: four corners drawn unscaled at fixed points, four edges stretched
 * along one axis, and a body stretched to fill the middle. SetPosition loads the source table for
 * panelType and computes every destination piece through UpdatePosition. Draw then blits the
 * pieces with one tint. Constructors without a destination leave src unset, so SetPosition must be
 * called before Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TellaNor
{
    public class GUIPanel
    {
        /// <summary>
        /// Nine-slice source table from GUIFrameData, indexed in its piece order.
        /// </summary>
        protected Rectangle[] src;
        protected Rectangle dest;

        protected Rectangle destBody;
        protected Rectangle destTop;
        protected Rectangle destBottom;
        protected Rectangle destLeft;
        protected Rectangle destRight;

        /// <summary>
        /// Corner positions are points, not rectangles, so corners keep their source size.
        /// </summary>
        protected Vector2 destLT;
        protected Vector2 destLB;
        protected Vector2 destRT;
        protected Vector2 destRB;

        protected Texture2D texture;
        protected Texture2DWrapper textureWrapper;

        protected Color bodyColor = new Color(0.3f, 0.3f, 0.3f, 0.5f);
        protected Color color = new Color(1f, 1f, 1f, 0.7f);

        protected PanelType panelType = PanelType.WINDOW;

        public GUIPanel(Rectangle dest, Texture2DWrapper textureWrapper, PanelType panelType)
        {
            this.textureWrapper = textureWrapper;
            this.panelType = panelType;
            this.ReloadResources();
            this.SetPosition(dest);
        }
        /// <summary>
        /// Builds a panel without a layout; src stays null until SetPosition runs.
        /// </summary>
        public GUIPanel(Texture2DWrapper textureWrapper, PanelType panelType)
        {
            this.textureWrapper = textureWrapper;
            this.panelType = panelType;
            ReloadResources();
        }
        public GUIPanel(Rectangle dest, string textureName, PanelType panelType)
        {
            textureWrapper = ContentProxy.GetTexture2D(textureName, false);
            this.panelType = panelType;
            ReloadResources();
            this.SetPosition(dest);
        }
        public GUIPanel(string textureName, PanelType panelType)
        {
            textureWrapper = ContentProxy.GetTexture2D(textureName, false);
            this.panelType = panelType;
            ReloadResources();
        }

        public void ReloadResources()
        {
            if (textureWrapper != null)
            {
                texture = textureWrapper.GetTexture();
            }
        }

        public void SetPosition(int x, int y, int width, int height)
        {
            Rectangle dest = new Rectangle(x, y, width, height);
            SetPosition(dest);
        }

        public void SetColor(Color color)
        {
            this.color = color;
        }

        public void SetBodyColor(Color color)
        {
            this.bodyColor = color;
        }

        /// <summary>
        /// Shifts every computed piece vertically without redoing the layout; the dest field is
        /// left unchanged.
        /// </summary>
        public void MovePanel(int offY)
        {
            this.destBody.Y += offY;
            this.destLT.Y += offY;
            this.destLB.Y += offY;
            this.destRT.Y += offY;
            this.destRB.Y += offY;
            this.destLeft.Y += offY;
            this.destRight.Y += offY;
            this.destTop.Y += offY;
            this.destBottom.Y += offY;
        }

        public void UpdatePosition(Rectangle dest)
        {
            // The body is inset by the top-left corner size. With windowData and dest
            // (0,0,200,150), the body becomes (48,48,104,54).
            destBody.X = dest.X + src[0].Width;
            destBody.Y = dest.Y + src[0].Height;
            destBody.Width = dest.Width - src[0].Width - src[2].Width;
            destBody.Height = dest.Height - src[0].Height - src[1].Height;

            destLT = new Vector2(dest.X, dest.Y);
            // The bottom corners sit just below the body: y=48+54=102 in the example.
            destLB = new Vector2(dest.X, destBody.Y + destBody.Height);
            // The right corners are placed at body width plus src[1].Width: 104+48=152 in the
            // example.
            destRT = new Vector2(dest.X + destBody.Width + src[1].Width, dest.Y);
            destRB = new Vector2(dest.X + destBody.Width + src[1].Width, destBody.Y + destBody.Height);

            destLeft.X = dest.X;
            destLeft.Y = destBody.Y;
            destLeft.Width = src[5].Width;
            destLeft.Height = destBody.Height;

            // The right edge is aligned to the far side, at 200-48=152, using the left edge's
            // width.
            destRight.X = dest.X + dest.Width - src[5].Width;
            destRight.Y = destBody.Y;
            destRight.Width = src[5].Width;
            destRight.Height = destBody.Height;

            destTop.X = destBody.X;
            destTop.Y = dest.Y;
            destTop.Width = destBody.Width;
            // The top and bottom edges span the body width, and their height comes from the
            // top-edge source, 48 here.
            destTop.Height = src[4].Height;

            destBottom.X = destBody.X;
            destBottom.Y = destBody.Y + destBody.Height;
            destBottom.Width = destBody.Width;
            destBottom.Height = src[4].Height;
        }

        public virtual void SetPosition(Rectangle dest)
        {
            this.dest = dest;
            // The table is fetched on every call, so a changed panelType takes effect at the next
            // layout.
            src = GUIFrameData.GetSourceFor(panelType);
            UpdatePosition(dest);
        }

        public virtual void Draw(SpriteBatch sb)
        {
            // Only these types fill the middle; the frame types draw an outline around an empty
            // centre.
            switch (panelType)
            {
                case PanelType.BUTTON:
                case PanelType.WINDOW:
                case PanelType.BACKSIDE:
                    sb.Draw(texture, destBody, src[8], color);
                    break;
            }
            // Corners and edges are drawn after the body so that they overlap it.
            sb.Draw(texture, destLT, src[0], color);
            sb.Draw(texture, destLB, src[1], color);
            sb.Draw(texture, destRT, src[2], color);
            sb.Draw(texture, destRB, src[3], color);
            sb.Draw(texture, destLeft, src[5], color);
            sb.Draw(texture, destRight, src[7], color);
            sb.Draw(texture, destTop, src[4], color);
            sb.Draw(texture, destBottom, src[6], color);
        }
    }
}
