using System.Drawing;
using System.Windows.Forms;

namespace Adjstuf
{
    /// <summary>
    /// A grid of rows by columns cells with its own row and column origin. Every cell is created up
    /// front, so no entry is null.
    /// </summary>
    public class Window
    {
        public float orgin;
        public Cell[][] cells;

        public int roworgin;
        public int colorgin;

        //Number of rows and columns, then the row and column origin of the window
        public Window(int row, int col, int rowor, int color)
        {
            roworgin = rowor;
            colorgin = color;
            this.cells = new Cell[row][];
            for (int i = 0; i < row; i++)
            {
                Cell[] columns = new Cell[col];
                for (int j = 0; j < col; j++)
                {
                    columns[j] = new Cell();
                }
                this.cells[i] = columns;
            }
        }
    }


    public class Cell
    {
        public CellColor color;
        public string character;

        public Cell()
        {
            this.color = new CellColor();
            character = "";
        }
    }

    /// <summary>
    /// Defaults to white text on black, using the shared brushes from Brushes.
    /// </summary>
    public class CellColor
    {
        public Brush character;
        public Brush background;

        public CellColor()
        {
            character = Brushes.White;
            background = Brushes.Black;
        }
    }
}
