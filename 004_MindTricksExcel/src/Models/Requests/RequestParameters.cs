using ExcelDna.Integration;

namespace Mind.Tricks.Excel.Models.Requests
{
    public abstract class RequestParameters
    {
        public virtual string CacheKey => GetType().Name;

        /// <summary>
        /// Combines the request type key with the caller's cell bounds, so the same request from
        /// two different ranges, on one sheet or two, gets two distinct keys.
        /// </summary>
        public string GetCellBoundUniqueKey(ExcelReference caller) => 
            CacheKey + "LoopProtector" + caller.SheetId + ":" + caller.ColumnFirst + ":" + caller.ColumnLast + ":" + caller.RowFirst + ":" + caller.RowLast;
    }
}
