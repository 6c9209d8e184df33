namespace Mind.Tricks.Excel.UI.ViewModels
{
    /// <summary>A view model the instrument search dialog binds to; the dialog calls none of its members itself.</summary>
    public interface IInstrumentSearchViewModel
    {
    }
}
