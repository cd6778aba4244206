/// <summary>
/// Grid coordinates of a tile. Identifier names the tile as X-Y, so (1, -2) gives "1--2", which
/// TileMatrix.Get accepts.
/// </summary>
public class Index
{
    public int X;
    public int Y;

    public Index(int x, int y)
    {
        X = x;
        Y = y;
    }

    public string Identifier => string.Format("{0}-{1}", X, Y);
}
