// Stand-in for Excel-DNA's ExcelDna.Integration.CustomUI (not served): the ribbon types the
// add-in uses; ExcelHost loads the ribbon XML and presses its buttons.
namespace ExcelDna.Integration.CustomUI
{
    public interface IRibbonUI
    {
        void Invalidate();
    }

    public interface IRibbonControl
    {
        string Id { get; }
    }

    public abstract class ExcelRibbon
    {
        public virtual string GetCustomUI(string RibbonID) => null;
    }
}
