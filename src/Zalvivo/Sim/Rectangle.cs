namespace Zalvivo.Sim
{
    /// <summary>
    /// An integer rectangle: corner x, y and size.
    /// </summary>
    public class Rectangle
    {
        public int x;
        public int y;
        public int width;
        public int height;

        public void SetBounds(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}
