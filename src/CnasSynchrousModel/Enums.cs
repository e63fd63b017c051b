namespace CnasSynchrousModel
{
    /// <summary>Kind of an instrument's data store; an unset value falls back to Excel.</summary>
    public enum DataSourceType { Excel, Access, SQLite, SqlServer, MySQLServer, Oracle, FoxPro, TXT, PostgreSQL, Kingbase, Dm }

    /// <summary>Whether a source path is on this machine or on a shared host.</summary>
    public enum PathType { Local, Host }

    public enum InstrumentType { AllType, Moisture, Sulfur, AshMeltingPoint, DirectSulfur, ProximateAnalysis, ElementAnal, Calorimeter }

    /// <summary>Rules that change a target column's value after the mapped fields are set.</summary>
    public enum MapCondition { FIXVALUE, Substr, IFThen, ExtSubstr, Splitn, StartEnd, MultipliedBy, DividedBy, DecimalDigits, AddSubtract }
}
