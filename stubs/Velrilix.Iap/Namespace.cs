// Stand-in for the maker's Velrilix.Iap library (not available here): Millionaire.cs imports the namespace but uses
// nothing from it (purchases go through the project's Utilities.IAPManager and the billing stand-in in
// UnityEngine.Purchasing), so it holds only an empty marker.
namespace Velrilix.Iap { internal static class NamespaceMarker { } }
