/*
 * Parameters for the legacy price history. They hold a symbol, a start and end date that are
 * range-checked (the end must follow the start), direction and order enums, and the fields to
 * return, which default to nine.
 */
using System;
using ExcelDna.Integration;
using PririVo.Tricks.Api.Domain.Instruments;
using PririVo.Tricks.Api.Domain.Prices;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Extensions;
using Mind.Tricks.Excel.Helpers;
using Mind.Tricks.Excel.Models;
using Mind.Tricks.Excel.Models.Requests;
using Mind.Tricks.Excel.Models.ViewModels;

namespace Mind.Tricks.Excel.Functions.LegacyPriceFunctions
{
    class PriceDataHistoryRequestParameters : RequestParameters
    {
        [Validation.NotEmptyValidation(nameof(Symbol))]
        public string Symbol { get; set; }

        [Validation.DateInRangeValidation(nameof(StartDate))]
        public DateTimeOffset StartDate { get; set; }

        [Validation.DateInRangeValidation(nameof(EndDate))]
        [Validation.DateGreaterThenOtherValidation(nameof(StartDate))]
        public DateTimeOffset EndDate { get; set; }

        [Validation.EnumValidation(typeof(Direction), CommonValues.Parameters.VerticalHorizontalOrderName)]
        public Direction Direction { get; set; }

        [Validation.EnumValidation(typeof(Order), CommonValues.Parameters.AscendingDescendingName)]
        public Order Order { get; set; }

        /// <summary>
        /// A null or empty array is ignored, so leaving every optional field argument blank keeps
        /// the default list.
        /// </summary>
        public string[] RequestedFields { get => _requestedFields; set { if (value != null && value.Length > 0) { _requestedFields = value; } } }

        /// <summary>
        /// Only the date parts enter the key, formatted with the current culture. Direction, order
        /// and fields are left out, so cells that differ only in layout share one cached response.
        /// </summary>
        public override string CacheKey => base.CacheKey + Symbol + StartDate.Date + EndDate.Date;

        private string[] _requestedFields = DefaultResponseFields;

        private static string[] DefaultResponseFields { get; } = {
            "Date",
            "Low",
            "Mid",
            "High",
            "AssessmentDate",
            "Location",
            "Currency",
            "UnitOfMeasure",
            "Incoterm"
        };
    }
}
