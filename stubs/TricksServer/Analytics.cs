// Stand-in for the analytics and market data APIs: index calculations computed from the
// parameters sent, and exchange averages read from the data file.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace TricksServer
{
    internal static class Analytics
    {
        public static Reply Calculate(StandInData data, string calculation, string body)
        {
            if (calculation == null || !data.Calculations.TryGetValue(calculation, out var formula))
            {
                return Reply.Text(400, $"Unknown calculation {calculation}");
            }

            var parameters = JsonConvert.DeserializeObject<List<string>>(body) ?? new List<string>();
            if (parameters.Count != formula.Weights.Count)
            {
                return Reply.Text(400, $"{calculation} takes {formula.Weights.Count} parameters");
            }

            var result = formula.Constant;
            for (var i = 0; i < parameters.Count; i++)
            {
                if (!decimal.TryParse(parameters[i], NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                {
                    return Reply.Text(400, $"Parameter {i + 1} is not a number");
                }
                result += value * formula.Weights[i];
            }
            return Reply.Text(200, Math.Round(result, 4).ToString(CultureInfo.InvariantCulture));
        }

        public static Reply ExchangeAverage(StandInData data, NameValueCollection values)
        {
            if (new[] { "exchange", "code", "date", "field" }.Any(p => string.IsNullOrEmpty(values[p]))
                || !DateTime.TryParseExact(values["date"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                return Reply.Text(400, "exchange, code, date and field are required");
            }

            var rows = data.ExchangeAverages
                .Where(a => string.Equals(a.Exchange, values["exchange"], StringComparison.OrdinalIgnoreCase)
                            && string.Equals(a.Code, values["code"], StringComparison.OrdinalIgnoreCase)
                            && a.Date == date
                            && a.Values.ContainsKey(values["field"]))
                .Select(a => new Dictionary<string, object> { ["exchange"] = a.Exchange, ["code"] = a.Code, ["date"] = values["date"], [values["field"]] = a.Values[values["field"]] });
            return Reply.Json(200, new { rows });
        }
    }
}
