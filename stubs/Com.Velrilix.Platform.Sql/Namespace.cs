// Stand-in for the maker's Com.Velrilix.Platform.Sql library (not available here): Millionaire.cs imports the
// namespace but uses nothing from it (the database goes through Mono.Data.Sqlite), so it holds only an empty marker.
namespace Com.Velrilix.Platform.Sql { internal static class NamespaceMarker { } }
