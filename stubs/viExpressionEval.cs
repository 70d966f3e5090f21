// Stand-in for the maker's formula library (raldebex.util.viExpressionEval), which is not available here.
// "_" in the formula stands for the field's data (as in =form): a number goes in as written, other text as a
// quoted string; the rest is a System.Data expression, e.g. "_*1.2" or "IIF(_='A','Yes','No')".
using System;
using System.Data;
using System.Globalization;

namespace raldebex.util
{
	public class viExpressionEval
	{
		public string Evaluate(string strFormula, string strData)
		{
			double d;
			string strValue = double.TryParse(strData, NumberStyles.Float, CultureInfo.InvariantCulture, out d)
				? strData : "'" + (strData == null ? "" : strData.Replace("'", "''")) + "'";
			object result = new DataTable().Compute(strFormula.Replace("_", strValue), null);
			return Convert.ToString(result, CultureInfo.InvariantCulture);
		}
	}
}
