using System;
using System.Collections;
using System.Text.RegularExpressions;
using axTrans.Map;
using raldebex.util;

namespace axTrans.Core
{
	/// <summary>
	/// All methods related to parsing of the format and that builds output according to instructions.
	/// </summary>
	public partial class axFormatter
	{
		public axFormatter()
		{
		}

        /// <summary>
        /// Function is executing different operations with provided data
        /// according to format string
        /// </summary>
        /// <param name="mapObj">map object with format expression</param>
        /// <param name="strData">data to be processed</param>
        /// <returns>processed data</returns>
        public static string Format(axMapObject mapObj, string strData)
        {
            // options are:
            // =form(@5_@6) - form data and positions;
            // =match(AAA(\r|\n)) - find pattern
            // =replace(pattern; replacement string)            
            string[] arrFormats = {"=form(",
                                  "=match(",
                                  "=replace(",
                                  "=substitute(",
                                  "=value(",
                                  "=valueifnull(",
                                  "=valueifnotnull(",
                                  "=null(",
                                  "=evaluate("};
            // The format is matched by prefix in array order, so the index n picks the case below;
            // reordering the array changes which handler runs.
            for (int n=0;n < arrFormats.Length; n++)
            {
                // Matching is case-insensitive, but ExtractFormula gets the original text so regex
                // patterns and literal values keep their case.
                string strFormat = mapObj.GetFormat().ToLower();
                if (strFormat.StartsWith(arrFormats[n]))
                {
                    // extract formula and param (after ';')                      
                    axFormula formulaStruct = ExtractFormula(mapObj.GetFormat()); 
                    string formula = formulaStruct.Formula;
                    string strParam = formulaStruct.Param;
                    switch(n)
                    {
                    case 0:
                        // every digit serves unique purpose in data format processing
                        return Form(mapObj, formula, strData);                        
                    case 1:
                        // find data within string according to regular expression
                        return Match(strData,formula);                        
                    case 2:
                        return Replace(strData, formula, strParam);
                    case 3:
                        // Null data yields an empty string instead of being looked up in the
                        // substitution table.
                        if (strData == null) return "";
                        return Substitute(mapObj, formula, strData);
                    case 4:
                        return formula;
                    case 5:
                        return ValueIfNull(strData, formula);
                    case 6:
                        return ValueIfNotNull(strData, formula);
                    case 7:
                        // =null() always discards the data and returns null.
                        return null;
                    case 8:
                        return Evaluate(mapObj, formula, strData);
                    }
                }
            }
            // Reached when the format starts with none of the known prefixes, including an empty
            // format.
            throw new axTrans.Exceptions.axFormatException("Unable to parse expression in format property. Map object: " + mapObj.Name);
        }

        /// <summary>
        /// Extract formula and optional param according to ( ; ) brackets 
        /// in form (formula;param)
        /// </summary>
        /// <param name="strFormat">string with form (formula;param)</param>
        /// <returns>formula and param formula may not be null, param can be</returns>
        static axFormula ExtractFormula(string strFormat)
        {
            int nStart = strFormat.IndexOf('(');
            // The closing bracket is the last ')', so brackets inside the formula stay part of it;
            // for "=match(A(b|c))" the formula is "A(b|c)".
            int nEnd = strFormat.LastIndexOf(')');
            if (nStart == -1 || nEnd == -1)
                throw new axTrans.Exceptions.axFormatException("Missing '(' or ')' bracket in the format property");
            string strFormula = strFormat.Substring(nStart+1, nEnd-nStart-1);

            int scan = 0;
            int n = -1;
            while (true)
            {
                n = strFormula.IndexOf(';', scan);
                // A ';' preceded by a backslash is escaped and skipped; scanning continues after
                // it.
                if (n > 0 && strFormula[n-1] == '\\')
                {
                    scan = n + 1;                    
                }
                else
                    break;
            }
            
            // With no unescaped ';', the whole text between the brackets is the formula and Param
            // is null.
            if (n == -1)
                return new axFormula(strFormula, null);
            // This text is the part before ';' and becomes the Formula; the part after it is the
            // Param. For "=replace(a+;b)" Formula is "a+" and Param is "b", so Replace receives the
            // regex as strFormula and the replacement as strParam.
            string strFormulaPart = strFormula.Substring(0, n);
            
            string strParam = null;            
            if (n >= 0) strParam = strFormula.Substring(n+1);
            // Unescaping happens only in the part after ';'; the part before it keeps any "\;" as
            // written.
            strParam = strParam.Replace("\\;",";");
            return new axFormula(strFormulaPart, strParam);
            
        }

        
        static string Evaluate(axMapObject mapObj, string strFormula, string strData)
        {
            try
            {
                viExpressionEval expr = new viExpressionEval();
                return expr.Evaluate(strFormula, strData);                                
            }
            catch (System.Exception e)
            {
                // The map object's Id is added so a failing expression can be traced to its field;
                // the cause is kept as the inner exception.
                throw new axTrans.Exceptions.axException("=Evaluate() failed for object Id=" + mapObj.Id, e);
            }            
        }

        static string Substitute(axMapObject mapObj, string strFormula, string strData)
        {
            char[] separator = new char[1];
            separator[0] = ',';
            // The formula is a comma-separated list of key=value pairs; "*" as a key is the
            // default. For "A=1,B=2,*=0", "B" gives "2" and "C" gives "0".
            string[] arrValues = strFormula.Split(separator);
            Hashtable tab = new Hashtable();

            for (int n =0;n < arrValues.Length; n++)
            {
                string strPair = arrValues[n];
                int nPos = strPair.IndexOf('=');
                // Entries with no '=' or with '=' in first position are ignored; a repeated key
                // makes Hashtable.Add throw.
                if (nPos > 0)
                {
                    string strKey = strPair.Substring(0, nPos);
                    string strValue = strPair.Substring(nPos+1);
                    tab.Add(strKey, strValue);
                }
            }
            if (tab.ContainsKey(strData))
                return (string)tab[strData];
            else if (tab.ContainsKey("*"))
                return (string)tab["*"];
            else
                return strData;
        }


        /// <summary>
        /// Function parses format and if the data is in different position, 
        /// from left to right, it extracts this from strData
        /// e.g. @1_@2 will print first position followed by '_' and 2nd position
        /// </summary>
        /// <param name="mapObj">Used if the error needs to be printed</param>
        /// <param name="strFormula">string with @2_@3 formula</param>
        /// <param name="strData">string from which data needs to extracted</param>
        /// <returns>formatted string</returns>
        static string Form(axMapObject mapObj, string strFormula, string strData)
        {
            
            // bPosition is true while digits after an '@' are being read; other characters end the
            // position. For "@1-@3" and data "abc" the output is "a-c".
            bool bPosition = false;
            string strOutput = "";
            string strPos = "";
            for (int n=0;n < strFormula.Length; n++)
            {
                char c = strFormula[n];
                if (c == '@') // read in the position
                {
                    bPosition = true;
                    // A pending position is flushed before a new '@' starts, so "@1@2" gives the
                    // first and second characters.
                    AddPosition(mapObj, ref strOutput, strData, ref strPos);
                }
                else if (c == '_') // no position in iniput
                {
                    // '_' inserts the whole data string. For "x_y" and data "12" the output is
                    // "x12y".
                    bPosition = false;
                    AddPosition(mapObj, ref strOutput, strData, ref strPos);
                    strOutput += strData;
                }
                else if (bPosition && Char.IsDigit(c))
                {
                    strPos += c;                
                }
                else  // append all other constant characters
                {
                    bPosition = false;
                    AddPosition(mapObj, ref strOutput, strData, ref strPos);
                    strOutput += c;
                }
            }
            // Flushes a position that ends the formula, such as the "3" in "@1@3".
            AddPosition(mapObj, ref strOutput, strData,ref strPos);
            
            return strOutput;
        }

        /// <summary>
        /// Append position according to strData
        /// e.g if strPos=2 then the second byte will be taken from strData
        /// </summary>
        /// <param name="mapObj">required if the data in strData is not sufficient but requested by format</param>
        /// <param name="strOutput"></param>
        /// <param name="strData"></param>
        /// <param name="strPos">if strPos = "" it will not be appended</param>
        /// <exception cref="Exception">if the strData is not enough</exception>
        static void AddPosition(axMapObject mapObj, ref string strOutput, string strData, ref string strPos)
        {
            // With null or empty data, or no digits collected, nothing is added and strPos is not
            // cleared.
            if (strData != null && strData.Length > 0 && strPos.Length > 0)
            {
                // Positions are 1-based; "@0" gives index -1, which passes the check below and
                // fails on indexing.
                int npos =  Int32.Parse(strPos) - 1;
                if (npos > strData.Length - 1)
                    throw new axTrans.Exceptions.axException("Wrong format for object: " + mapObj + " data: " + strData);
                strOutput += strData[npos];                    
                strPos = "";
            }
        }

        static string Match(string strData, string strFormula)
        {
            if (strData == null) return "";
            // Only the first match is returned; no match yields an empty string.
            Match m = Regex.Match(strData, strFormula);
            if (m.Success)
                return m.Value;
            else
                return "";
        }

        static string Replace(string strData, string strFormula, string strParam)
        {
            if (strData == null) return "";
            return Regex.Replace(strData, strFormula, strParam);            
        }

        static string ValueIfNull(string strData, string strFormula)
        {
            // Treats empty data the same as null, so the formula is used as the default value.
            if (strData == null || strData.Length == 0)
                return strFormula;
            return strData;
        }
        static string ValueIfNotNull(string strData, string strFormula)
        {
            // Returns the empty or null data unchanged; the formula replaces data only when data
            // is present.
            if (strData == null || strData.Length == 0)
                return strData;
            return strFormula;
        }
        }
}
