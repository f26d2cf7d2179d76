/*
 * Checks collisions, pixel reads and painting of sprites and tiled layers on tiny images built in
 * memory, without starting a game session. Picture builds each image from a short colour list and
 * At places a sprite, so every test can state its pixels and positions inline. Paint reads back
 * the draw actions a layer queues on a Graphics and turns each into the cell it fills and the tile
 * offset in the sheet, so painting can be checked without a screen. The collection name puts these
 * tests in the group that never runs in parallel.
 */
using System;
using System.Collections.Generic;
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
        /// <summary>
        /// The tests read o as an opaque pixel and t as a fully transparent one, so a colour list
        /// spells out which pixels can collide.
        /// </summary>
        static readonly Color o = Color.White, t = Color.TransparentBlack;

        /// <summary>
        /// A w by h image filled row by row with the colours given, the last one repeated.
        /// </summary>
        static Image Picture(int w, int h, params Color[] colors)
        {
            Image image = new Image(null, w, h);
            // Index i takes colors[min(i, last)], so Picture(4, 2, t, t, o, o, t) gives the row t
            // t o o over an all-t row.
            image.SetData(Enumerable.Range(0, w * h).Select(i => colors[Math.Min(i, colors.Length - 1)]).ToArray());
            return image;
        }

        static Sprite At(Sprite s, float x, float y)
        {
            s.setPosition(x, y);
            return s;
        }

        /// <summary>
        /// Paints the layer under a 100x100 clip and returns the tiles it queued as {cell x, cell y,
        /// tile x, tile y}: each is drawn clipped to its cell, the sheet shifted so the tile falls in it.
        /// </summary>
        static List<int[]> Paint(TiledLayer layer, Graphics g)
        {
            // Only draws queued after this point are read, so the same Graphics can be painted
            // twice, as the animated-tile test does.
            int from = g.lastDrawAction;
            g.setClip(0, 0, 100, 100);
            layer.paint(g);
            List<int[]> tiles = new List<int[]>();
            for (int i = from; i < g.lastDrawAction; i++)
            {
                // Each draw action is a delegate whose Target holds the clip and the point the
                // whole sheet is drawn at, read here by reflection.
                object draw = g.drawActions[i].Target;
                Type type = draw.GetType();
                Rectangle clip = (Rectangle)type.GetField("theclip").GetValue(draw);
                // The clip is the cell and the sheet is drawn shifted left and up, so clip minus
                // draw point is the tile's corner in the sheet.
                tiles.Add(new[] { clip.X, clip.Y, clip.X - (int)type.GetField("x").GetValue(draw), clip.Y - (int)type.GetField("y").GetValue(draw) });
            }
            return tiles;
        }

        [Fact]
        public void TheCollisionRectangleIsTheOpaqueAreaOfFrameZero()
        {
            Sprite s = new Sprite(Picture(4, 2, t, t, o, o, t));
            // Only (2,0) and (3,0) are opaque, so the expected width 1 and height 0 are the spans
            // from the first to the last opaque column and row.
            Assert.Equal(new Rectangle(2, 0, 1, 0), s.getCollisionRectangle(false));
        }

        [Fact]
        public void ASpriteBuiltFromAnotherHasItsFrames()
        {
            Sprite s = new Sprite(new Sprite(Picture(4, 2, t, t, o, o, t, t, o, o), 2, 2));
            Assert.Equal(2, s.getRawFrameCount());
            // Frame 1 is columns 2 and 3 of the 4x2 sheet, which are opaque in both rows.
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
            // With two 2x2 frames, frame 3 becomes 3 mod 2 = 1, the transparent one.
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
            // Collision fails, yet b is still listed, since the boxes of a (0..3) and b (2..5)
            // overlap.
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
            // The position is the plain mean of the two tile centres, (2.5 + 4) / 2 = 3.25, and 4
            // is (6 + 3) / 2 in whole numbers.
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
            // Both b and c overlap a, and their infos come back in the order they were appended.
            Assert.Equal(new object[] { b, c }, a.lastObjectCollisionDetectedInfo().Select(i => i.collides ? i.obj : null));
        }

        [Fact]
        public void ATiledLayerWithoutAnImageCollidesByBoxes()
        {
            TiledLayer layer = new TiledLayer(2, 2, null, 4, 4);
            layer.setCell(1, 1, 1);
            Sprite s = At(new Sprite(Picture(4, 4, o)), 0, 0);
            // The filled cell spans 4..7 on each axis, so the sprite at 0..3 misses it and at 3..6
            // meets it.
            Assert.False(s.collidesWith(layer, false));
            s.setPosition(3, 3);
            Assert.True(s.collidesWith(layer, false));
        }

        [Fact]
        public void ThePixelsOfACellAreItsTilesAndNoneForAnEmptyOne()
        {
            Color r = Color.Red, g = Color.Green;
            TiledLayer layer = new TiledLayer(2, 1, Picture(4, 2, r, r, g, g, r, r, g, g), 2, 2);
            layer.setCell(0, 0, 2);
            Assert.Equal(Enumerable.Repeat(g, 4), layer.getPixelData(0, 0));
            // An empty cell gives four default colours, with every channel zero.
            Assert.Equal(new Color[4], layer.getPixelData(1, 0));
        }

        [Fact]
        public void OverlappedRowsShowWholeTileRowsOfTheSheet()
        {
            XTiledLayer layer = new XTiledLayer(1, 1, Picture(4, 8, o), 4, 4);
            layer.setOverlap(1);
            layer.setCell(0, 0, 2);
            layer.setPosition(0, 10);
            // With overlap 1 the cell at layer y 10 is drawn at y 9, showing tile 2 from the
            // sheet's second tile row, at y 4.
            Assert.Equal(new[] { 0, 9, 0, 4 }, Paint(layer, new Graphics(new Game())).Single());
        }

        [Fact]
        public void PriorityTilesOnTheFirstRowShownAreDrawn()
        {
            XTiledLayer layer = new XTiledLayer(1, 3, Picture(8, 4, o), 4, 4);
            layer.fillCells(0, 0, 1, 3, 1);
            layer.setCell(0, 1, 2);
            layer.setTilePriority(2, 1);
            layer.setPosition(0, -4);
            // Row 0 sits at y -4, outside the clip, so row 1 is the first shown and its priority
            // tile 2 is queued before row 2's tile 1.
            Assert.Equal(new[] { new[] { 0, 0, 4, 0 }, new[] { 0, 4, 0, 0 } }, Paint(layer, new Graphics(new Game())));
        }

        [Fact]
        public void AnAnimatedTileUnderAPriorityCellLeavesTheSequenceOfOtherCells()
        {
            XTiledLayer layer = new XTiledLayer(2, 2, Picture(12, 4, o), 4, 4);
            layer.setCell(0, 1, 1);
            layer.setTilePriority(1, 1);
            layer.setCell(1, 1, 1);
            layer.setAnimatedTile(1, new byte[] { 3, 2 });
            Graphics g = new Graphics(new Game());
            int[] shown = { Paint(layer, g).Single(d => d[0] == 4 && d[1] == 4)[2], Paint(layer, g).Single(d => d[0] == 4 && d[1] == 4)[2] };
            // Sheet x 4 and 8 are tiles 2 and 3, so cell (1,1) moves on one step through the
            // sequence on each paint.
            Assert.Equal(new[] { 4, 8 }, shown);
        }
    }
}
