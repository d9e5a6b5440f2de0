/*
 * A LINQ to SQL data context for the GallalinNFC database that builds entity mappings from
 * attributes and offers queryable tables for three entity types.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Linq.Expressions;
using System.Configuration;
namespace Gallalin.NFC.WebRpt{
[System.Data.Linq.Mapping.Database(Name = "GallalinNFC")]
public class NfcDataContext:System.Data.Linq.DataContext{
/// <summary>
/// One static mapping source is shared by every context built through the constructors that take no
/// mapping source of their own.
/// </summary>
private static System.Data.Linq.Mapping.MappingSource mappingSource = new System.Data.Linq.Mapping.AttributeMappingSource();
/// <summary>
/// If the configuration has no entry under this name, the indexer returns null and construction
/// throws.
/// </summary>
public NfcDataContext():base(System.Configuration.ConfigurationManager.ConnectionStrings["GallalinNFCConnectionString"].ConnectionString, mappingSource){
}
public NfcDataContext(string connection):base(connection, mappingSource){
}
public NfcDataContext(System.Data.IDbConnection connection):base(connection, mappingSource){
}
public NfcDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource):
base(connection, mappingSource){
}
public NfcDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource):
base(connection, mappingSource){
}
public System.Data.Linq.Table<NFRecord> NFRecords {
get {
// Returns a query root; no rows load until a query over it is enumerated.
return this.GetTable<NFRecord>();
}
}
public System.Data.Linq.Table<vNFRecordsCache> vNFRecordsCaches {
get {
return this.GetTable<vNFRecordsCache>();
}
}
public System.Data.Linq.Table<vNFRecordsCache_DVC> vNFRecordsCache_DVCs {
get {
return this.GetTable<vNFRecordsCache_DVC>();
}
}
}
}
