// Stand-in for the services' back end: the data file the stand-in server answers from.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using PririVo.Tricks.Api.Domain.Instruments;

namespace TricksServer
{
    public class StandInData
    {
        public List<InstrumentData> Instruments { get; set; } = new List<InstrumentData>();

        /// <summary>Currencies by id, each with its rates to other currencies.</summary>
        public List<ConversionData> Currencies { get; set; } = new List<ConversionData>();

        /// <summary>Units by id; a rate is how many target units make one of this unit.</summary>
        public List<ConversionData> UnitsOfMeasure { get; set; } = new List<ConversionData>();

        public List<string> PriceCalculationTypes { get; set; } = new List<string>();

        public List<ExchangeAverageData> ExchangeAverages { get; set; } = new List<ExchangeAverageData>();

        public Dictionary<string, CalculationData> Calculations { get; set; } = new Dictionary<string, CalculationData>();

        public List<UserData> Users { get; set; } = new List<UserData>();

        public UserData Client { get; set; }

        public int TokenLifetimeSeconds { get; set; } = 3600;

        public Dictionary<string, UpdateData> Updates { get; set; } = new Dictionary<string, UpdateData>();

        public static StandInData Load(string path) => JsonConvert.DeserializeObject<StandInData>(File.ReadAllText(path));
    }

    public class InstrumentData
    {
        public ApiInstrument Instrument { get; set; }

        public List<PriceData> Prices { get; set; } = new List<PriceData>();

        public ForecastData Forecast { get; set; }
    }

    public class PriceData
    {
        public DateTime Date { get; set; }
        public decimal Low { get; set; }
        public decimal Mid { get; set; }
        public decimal High { get; set; }
        public bool Preliminary { get; set; }
    }

    public class ForecastData
    {
        public int Version { get; set; }
        public DateTime PublicationDate { get; set; }
        public List<PriceData> Prices { get; set; } = new List<PriceData>();
    }

    public class ConversionData
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public Dictionary<string, decimal> Rates { get; set; } = new Dictionary<string, decimal>();
    }

    public class ExchangeAverageData
    {
        public string Exchange { get; set; }
        public string Code { get; set; }
        public DateTime Date { get; set; }
        public Dictionary<string, double> Values { get; set; } = new Dictionary<string, double>();
    }

    /// <summary>An index calculation: the constant plus each parameter times its weight.</summary>
    public class CalculationData
    {
        public decimal Constant { get; set; }
        public List<decimal> Weights { get; set; } = new List<decimal>();
    }

    public class UserData
    {
        public string Name { get; set; }
        public string Secret { get; set; }
    }

    public class UpdateData
    {
        public string LatestVersion { get; set; }
        public string MinimumVersion { get; set; }
        public string ReleaseNotes { get; set; }
    }
}
