using System;
using System.Linq;
using javax.microedition.lcdui;
using javax.microedition.lcdui.game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Tests
{
    [Collection("game")]
    public class SpriteTests
    {
        static readonly Color o = Color.White, t = Color.TransparentBlack;

        /// <summary>
        /// A w by h image filled row by row with the colours given, the last one repeated.
        /// </summary>
        static Image Picture(int w, int h, params Color[] colors)
        {
            Image image = new Image(null, w, h);
            image.SetData(Enumerable.Range(0, w * h).Select(i => colors[Math.Min(i, colors.Length - 1)]).ToArray());
            return image;
        }

        static Sprite At(Sprite s, float x, float y)
        {
            s.setPosition(x, y);
            return s;
        }

        [Fact]
        public void TheCollisionRectangleIsTheOpaqueAreaOfFrameZero()
        {
            Sprite s = new Sprite(Picture(4, 2, t, t, o, o, t));
            Assert.Equal(new Rectangle(2, 0, 1, 0), s.getCollisionRectangle(false));
        }

        [Fact]
        public void ASpriteBuiltFromAnotherHasItsFrames()
        {
            Sprite s = new Sprite(new Sprite(Picture(4, 2, t, t, o, o, t, t, o, o), 2, 2));
            Assert.Equal(2, s.getRawFrameCount());
            Assert.Equal(Enumerable.Repeat(o, 4), s.getPixelData(1));
        }

        [Fact]
        public void ASpriteOfSeveralImagesCollidesWithTheFrameShown()
        {
            Sprite a = At(new Sprite(new[] { Picture(2, 2, o), Picture(2, 2, t) }), 0, 0);
            Sprite b = At(new Sprite(Picture(2, 2, o)), 0, 0);
            Assert.True(a.collidesWith(b, true));
            a.setFrame(1);
            Assert.False(a.collidesWith(b, true));
            Assert.False(b.collidesWith(a, true));
        }

        [Fact]
        public void AFramePastTheSequenceEndCollidesAsTheFrameItWrapsTo()
        {
            TiledLayer layer = new TiledLayer(1, 1, Picture(2, 2, o), 2, 2);
            layer.setCell(0, 0, 1);
            Sprite a = At(new Sprite(Picture(4, 2, o, o, t, t, o, o, t, t), 2, 2), 0, 0);
            Sprite b = At(new Sprite(Picture(2, 2, o)), 0, 0);
            a.setFrame(3);
            Assert.Equal(1, a.getFrame());
            Assert.False(b.collidesWith(a, true));
            Assert.False(a.collidesWith(layer, true));
        }

        [Fact]
        public void ASpriteWithCollisionsOffIsRecordedByABoxTestBeforeAnyPaint()
        {
            Sprite a = At(new Sprite(Picture(4, 4, o)), 0, 0);
            Sprite b = At(new Sprite(Picture(4, 4, o)), 2, 2);
            b.enableSpritesCollision(false);
            Assert.False(a.collidesWith(b, true));
            Assert.Same(b, a.lastObjectCollisionDetected().Single());
        }

        [Fact]
        public void APixelTestOnSeveralTilesAveragesTheirHits()
        {
            XTiledLayer layer = new XTiledLayer(2, 1, Picture(4, 4, o), 4, 4);
            layer.fillCells(0, 0, 2, 1, 1);
            // The sprite's collision box (2,0)-(5,3) meets 6 pixels of tile 0, around (2.5,1), and 3
            // of tile 1, around (4,1).
            collisionInfo hit = At(new Sprite(Picture(4, 4, o)), 2, 0).collidesWith(layer, true, false, t);
            Assert.True(hit.collides);
            Assert.Equal(4, hit.quantity);
            Assert.Equal(new Vector2(3.25f, 1), hit.position);
        }

        [Fact]
        public void EverySpriteHitInOneUpdateKeepsItsInfo()
        {
            Sprite a = At(new Sprite(Picture(4, 4, o)), 0, 0);
            Sprite b = At(new Sprite(Picture(4, 4, o)), 2, 0);
            Sprite c = At(new Sprite(Picture(4, 4, o)), 0, 2);
            LayerManager lm = new LayerManager();
            lm.append(a);
            lm.append(b);
            lm.append(c);
            a.setLayerManager(lm);
            a.update();
            Assert.Equal(new object[] { b, c }, a.lastObjectCollisionDetectedInfo().Select(i => i.collides ? i.obj : null));
        }
    }
}
