// Stand-in for the maker's licence manager (C1.Util.Licensing.LicenseManager), which no package
// registry serves. It is not the real licence manager: it holds only the members that
// ProviderInfo calls and always refuses. A product request answers NoLicense, and the designer
// host request answers that there is no licence at all. No key, setting, date or file changes that.
using GrapeCity.Common;

namespace C1.Util.Licensing
{
	internal static class LicenseManager
	{
		/// <summary>The product code the next request is for.</summary>
		internal static string PreferredProductCode { get; set; }

		/// <summary>The designer host request: there is no licence.</summary>
		internal static License<LicensedProduct> GetLicenseInfo()
		{
			return null;
		}

		/// <summary>The product request: the answer is NoLicense.</summary>
		internal static License<LicensedProduct> GetLicenseInfo(LicensedProduct product)
		{
			return new License<LicensedProduct>(product);
		}

		/// <summary>The product information shown by the activation dialog: NoLicense.</summary>
		internal static License<LicensedProduct> GetProductInfo(LicensedProduct product, bool online)
		{
			return new License<LicensedProduct>(product);
		}
	}
}
