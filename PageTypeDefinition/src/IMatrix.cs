/*
 * Declares one query that reports a matrix cell's row and column through out parameters, with a
 * success flag.
 */
namespace PageTypeDefinition
{
    public interface IMatrix
    {
        bool GetMBusSecondaryCell(out int row, out int column);
    }

}
