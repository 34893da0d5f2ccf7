using System.Collections.Generic;

namespace TalleRen.Rendering
{
    /// <summary>
    /// Contains information about other bricks (that were created by splitting
    /// one high-level brick) that only shared units need.
    /// </summary>
    public class BrickCommonInfo
    {
        /// <summary>
        /// Specifies a matrix of bricks (a row in the matrix).
        /// </summary>
        public class MatrixRow : List<BrickBase>
        {
        }

        private List<MatrixRow> _rows = new List<MatrixRow>();
        /// <summary>
        /// Rows of the matrix of bricks.
        /// </summary>
        public List<MatrixRow> Rows => _rows;

        /// <summary>
        /// Creates a new row in the matrix of bricks.
        /// </summary>
        /// <returns>new row</returns>
        public MatrixRow AddRow()
        {
            // The new row starts empty. Callers add the first brick themselves, so a row is never
            // filled in here.
            MatrixRow row = new MatrixRow();
            _rows.Add(row);
            return row;
        }
    }
}
