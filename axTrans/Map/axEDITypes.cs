/*
 * Declares the map layer's option enumerations, covering source and transaction formats, looping,
 * special functions and instructions, validation, null handling, encoding, field data and key
 * types, SQL statements, runtime mode, padding, trimming and case changes.
 */
namespace axTrans.Map
{
    public enum axTransType { Txt, Xml, X12, Edifact, Database, HL7 }
    public enum axSourceType { File, Queue, Odbc, Ado }
    public enum axLoopingStyle { enSegmentTerminated, enDataTerminated, enDataSearch }
    public enum axSpecialFunction { None, ProduceSECount, ProduceSegmentCount, DataTypeConversion, ProduceMultipleSECount, ProduceUNTCount, ProduceMultipleUNTCount, ResetCounts, CurrentInputFile, CurrentOutputFile }
    /// <summary>
    /// FlatOutput is fixed at 2, so the members after it take 3 to 6 and no member has the value 1.
    /// </summary>
    public enum axSpecialInstruction { None, FlatOutput = 2, AppendToFile, DeleteWhenDone, OutOfLoopData, FlatOutputInline }
    public enum axValidationType { None, MustEqualTo, SchemaFile }
    public enum axValidationResult { None, Error, Warning }
    /// <summary>
    /// TreatBlankAsNullValues is fixed at 5 while the other two take 0 and 1, so values 2 to 4 are
    /// unnamed.
    /// </summary>
    public enum axNullValues { Ignore, TreatNullAsBlankValues, TreatBlankAsNullValues = 5 }
    public enum axEncoding { ASCII_7bit, European_8bit, Unicode }
    public enum axDataType { undefined, String, Integer, Number, Double, BigInteger, Blob, Date, Time, DateTime, Boolean }
    public enum axFieldType { Nullable, NotNull, PrimaryKey, ForeignKey, Optional }
    public enum axRootType { Input, Output }
    public enum axSQLType { Select, Insert, InsertOrUpdate, Update }
    public enum axRuntimeMode { Batch, Manual, Production }
    public enum axPadType {Left, Right }
    public enum axLoopingType { BasedOnParentOnly, BasedOnAllParents }
    public enum axTrimSpaces { None, Left, Right, LeftAndRight }
    public enum axChangeCase { None, AllUpperCase, AllLowerCase }
}
