/*
 * Message carrying grid column and row counts, cell width and height, and subdivision column and
 * row counts, all supplied together through the constructor.
 */
namespace Zalvivo {
    /// <summary>
    /// Rebuild grid message
    /// </summary>
    public class CRebuildGrid : SollaVik.Message {

        public int columns;
        public int rows;
        public int cellWidth;
        public int cellHeight;
        public int subdivColumns;
        public int subdivRows;

        /// <summary>
        /// No values are checked here, so zero or negative sizes pass straight through to whoever
        /// receives the message.
        /// </summary>
        public CRebuildGrid(int columns, int rows, int cellWidth, int cellHeight, int subdivColumns, int subdivRows) {

            this.columns = columns;
            this.rows = rows;
            this.cellWidth = cellWidth;
            this.cellHeight = cellHeight;
            this.subdivColumns = subdivColumns;
            this.subdivRows = subdivRows;
        }
    }
}
