namespace Mind.Tricks.Excel.UI.ViewModels
{
    /// <summary>A view model the about dialog binds to; the dialog calls none of its members itself.</summary>
    public interface IAboutViewModel
    {
    }
}
