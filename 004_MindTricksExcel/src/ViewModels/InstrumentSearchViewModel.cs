/*
 * A window's view model for picking instruments and writing their properties into the active Excel
 * sheet. On construction it fetches the instrument list over REST without blocking and wraps each
 * instrument in a selectable item shown through a filterable collection view. Search narrows that
 * view, select-all marks the visible items, and insert writes a header row or column plus a grid
 * of values at the active cell. The chosen property names drive both blocks, and IsHorizontal
 * decides whether instruments run down rows or across columns.
 */
using ExcelDna.Integration;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using PririVo.Tricks.Api.Domain.Instruments;
using PririVo.Tricks.Api.Domain.ResponseModels;
using Mind.Tricks.Excel.UI.Models;
using Mind.Tricks.Excel.UI.ViewModels;
using RestSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace Mind.Tricks.Excel.ViewModels
{
    public class InstrumentSearchViewModel : ViewModelBase, IInstrumentSearchViewModel
    {
        /// <summary>
        /// Backing list for Filtered; it stays null until the fetch returns instruments.
        /// </summary>
        private List<SelectableObject<ApiInstrument>> _allInstruments;
        private RelayCommand _searchCommand;
        private RelayCommand _selectAllCommand;
        private RelayCommand<Window> _insertCommand;

        /// <summary>
        /// Each command is created on first access and then reused.
        /// </summary>
        public RelayCommand SearchCommand => (_searchCommand ?? (_searchCommand = new RelayCommand(DoSearch)));
        public RelayCommand SelectAllCommand => (_selectAllCommand ?? (_selectAllCommand = new RelayCommand(SelectAll)));
        public RelayCommand<Window> InsertCommand => (_insertCommand ?? (_insertCommand = new RelayCommand<Window>(Insert)));
        public Visibility Loading { get; set; }
        public string SearchTerm { get; set; }
        public string ErrorMessage { get; set; }
        public ICollectionView Filtered { get; set; }
        public bool IsHorizontal { get; set; } = true;
        /// <summary>
        /// Every public property of ApiInstrument is offered as a field, all pre-selected, so
        /// Insert writes every property unless some are unticked.
        /// </summary>
        public List<SelectableObject<string>> Fields { get; set; } = GetInstrumentFields();

        public InstrumentSearchViewModel(IRestClient client)
        {
            Load(client);
        }

        /// <summary>
        /// Async void, so the constructor returns before the data arrives. A null response or null
        /// Instruments list is shown as a login prompt.
        /// </summary>
        private async void Load(IRestClient client)
        {
            var instruments = (await client.GetTaskAsync<InstrumentDetailsResponseModel>(new RestRequest(CommonValues.Rest.AvailableInstrumentsRoute)))?.Instruments?.ToList();

            if (instruments != null)
            {
                _allInstruments = new List<SelectableObject<ApiInstrument>>(instruments.Select(i => new SelectableObject<ApiInstrument> { Value = i }));
                Filtered = CollectionViewSource.GetDefaultView(_allInstruments);
                ErrorMessage = string.Empty;
            }
            else
            {
                ErrorMessage = "Please log in";
            }
            // The properties are plain auto-properties, so change notifications are raised by hand
            // once loading finishes, whichever branch ran.
            Loading = Visibility.Collapsed;
            RaisePropertyChanged(nameof(Filtered));
            RaisePropertyChanged(nameof(Loading));
            RaisePropertyChanged(nameof(ErrorMessage));
        }

        private void DoSearch()
        {
            if (Filtered != null)
            {
                // Case-insensitive substring match on Description. A null SearchTerm becomes
                // empty, which matches every instrument.
                Filtered.Filter = i => ((SelectableObject<ApiInstrument>)i).Value.Description.ToLower().Contains((SearchTerm ?? string.Empty).ToLower());
            }
        }

        private void SelectAll()
        {
            if (Filtered != null)
            {
                // Enumerating the view yields only items that pass the current filter, so hidden
                // items keep their selection state.
                foreach (var i in Filtered)
                {
                    ((SelectableObject<ApiInstrument>)i).IsSelected = true;
                }
            }
        }

        private void Insert(Window window)
        {
            if (Filtered == null) { return; }
            dynamic app = ExcelDnaUtil.Application;
            var activeCell = app.ActiveCell;
            if (!Validate(() => activeCell == null, CommonValues.Messages.Errors.BoxTitle, CommonValues.Messages.Errors.SelectCell)) { return; }
            if (!Validate(() => Filtered == null, CommonValues.Messages.Errors.BoxTitle, CommonValues.Messages.Errors.LoadingInProgress)) { return; }
            var fields = Fields.Where(f => f.IsSelected).Select(f => f.Value).ToArray();
            if (!Validate(() => fields.Length == 0, CommonValues.Messages.Errors.BoxTitle, CommonValues.Messages.Errors.FieldsNotSelected)) { return; }
            // Taken from the filtered view, so items that were selected and are now hidden are
            // left out.
            var selectedItems = Filtered.Cast<SelectableObject<ApiInstrument>>().Where(i => i.IsSelected).Select(i => i.Value);
            if (!Validate(() => !selectedItems.Any(), CommonValues.Messages.Errors.BoxTitle, CommonValues.Messages.Errors.InstrumentsNotSelected)) { return; }

            // The window closes before the writes. Both writes are queued as macros, so they run
            // later in Excel's macro context, header first.
            window.Close();
            InsertHeader(activeCell, fields);
            InsertValues(activeCell, fields, selectedItems);
        }

        private void InsertValues(dynamic activeCell, string[] fields, IEnumerable<ApiInstrument> selectedItems)
        {
            // Horizontal: one row per instrument and one column per field. Vertical: the same grid
            // transposed.
            var values = new string[IsHorizontal ? selectedItems.Count() : fields.Length, IsHorizontal ? fields.Length : selectedItems.Count()];

            var type = typeof(ApiInstrument);
            var props = new List<PropertyInfo>();
            var index = 0;
            foreach(var field in fields)
            {
                props.Add(type.GetProperty(field));
            }
            foreach (var i in selectedItems)
            {
                for (var col = 0; col < fields.Length; col++)
                {
                    // A null property value leaves its cell empty.
                    values[IsHorizontal ? index : col, IsHorizontal ? col : index] = props[col].GetValue(i)?.ToString();
                }
                index++;
            }

            // Excel's Row and Column are 1-based and ExcelReference is 0-based, so subtracting 1
            // gives the active cell. Values start one step past the header: example, active cell
            // B2 with 3 fields and 4 instruments, horizontal, gives rows 2..5 and columns 1..3,
            // which is B3:D6.
            var address = new ExcelReference(
                activeCell.Row - (!IsHorizontal ? 1 : 0),
                activeCell.Row - 1 + (!IsHorizontal ? fields.Length - 1 : selectedItems.Count()),
                activeCell.Column - (IsHorizontal ? 1 : 0),
                activeCell.Column - 1 + (IsHorizontal ? fields.Length - 1 : selectedItems.Count()));
            ExcelAsyncUtil.QueueAsMacro(() 
                => address.SetValue(values));
        }

        private void InsertHeader(dynamic activeCell, string[] fields)
        {
            // A single row of field names when horizontal, or a single column when vertical. The
            // nested loops fill it in order either way.
            var header = new string[IsHorizontal ? 1 : fields.Length, IsHorizontal ? fields.Length : 1];
            var headerIndex = 0;
            for (var row = 0; row < header.GetLength(0); row++)
            {
                for (var col = 0; col < header.GetLength(1); col++)
                {
                    header[row, col] = fields[headerIndex++];
                }
            }
            // Placed on the active cell itself. Example: B2 with 3 fields, horizontal, gives
            // B2:D2.
            var address = new ExcelReference(
                activeCell.Row - 1,
                activeCell.Row - 1 + (IsHorizontal ? 0 : fields.Length - 1),
                activeCell.Column - 1,
                activeCell.Column - 1 + (!IsHorizontal ? 0 : fields.Length - 1));
            ExcelAsyncUtil.QueueAsMacro(() 
                => address.SetValue(header));
        }

        /// <summary>
        /// Returns false and shows the error when the condition holds, so callers stop on a false
        /// result.
        /// </summary>
        private bool Validate(Func<bool> condition, string title, string error)
        {
            if (condition())
            {
                MessageBox.Show(error, title);
                return false;
            }
            return true;
        }

        private static List<SelectableObject<string>> GetInstrumentFields()
        {
            return new List<SelectableObject<string>>(typeof(ApiInstrument).GetProperties()
                .Select(f => new SelectableObject<string>
                {
                    Value = f.Name,
                    IsSelected = true
                }));
        }
    }
}
