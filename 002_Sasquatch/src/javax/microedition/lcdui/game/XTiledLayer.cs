/*
 * Extends TiledLayer with an overlap between rows, a set of sprites to draw behind, and per-tile
 * priorities.
 */
namespace javax.microedition.lcdui.game {
        public class XTiledLayer : TiledLayer
        {
            public XTiledLayer(int columns, int rows, Image image, int tileWidth, int tileHeight)
                : base(columns, rows, image, tileWidth, tileHeight) { } 


            public int getOverlap() {

                return overlap; 
            }

            public void setOverlap(int overlap)
            {
                this.overlap = overlap;

                // Width stays cellWidth times columns, but each row adds only cellHeight minus the
                // overlap: with 16-pixel cells, overlap 4 and 10 rows, the height becomes 120.
                setWidth(cellWidth * columns);
                      setHeight((cellHeight - overlap) * rows);

            }

            public void setSpritesBehind(Sprite[] sprite)
            {
                // Stores the caller's array reference itself, so later changes the caller makes to
                // that array are seen by the layer.
                sprites = sprite;
            }

            public void setTilePriority(int tile, byte priori) {
                if (grid == null) {
                    return;
                }



                // Only cells that hold the tile at the time of the call are changed; cells given
                // that tile later keep their old priority.
                for (int i = 0; i < grid.GetLength(0); i++) {
                    for (int j = 0; j < grid.GetLength(1); j++) {
                        if (grid[i, j] == tile) {
                            priority[i, j] = priori;
                        }
                    }
                }
            }

        }

    
  }
