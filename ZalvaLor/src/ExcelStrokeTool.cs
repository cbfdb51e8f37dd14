/*
 * Carries a list of touch point sizes together with the row and column index it belongs to.
 */
using System.Collections.Generic;
using System.Windows.Ink;

namespace ZalvaLor
{
    public class ExcelStrokeTool
    {
        public List<TouchPonitSize> tpSizeList = null;
        public int RowIndex = 0;
        public int ColIndex = 0;
        public ExcelStrokeTool()
        {

        }
        /// <summary>
        /// Stores the given list reference itself, so later changes to that list show here.
        /// </summary>
        public ExcelStrokeTool(List<TouchPonitSize> tpList, int rowIndex, int colIndex)
        {
            this.RowIndex = rowIndex;
            this.ColIndex = colIndex;
            this.tpSizeList = tpList;
        }
    }
}
