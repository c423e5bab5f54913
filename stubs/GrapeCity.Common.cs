// Stand-in for the maker's licence manager types (GrapeCity.Common), which no package registry
// serves. It is not the real licence manager: it holds only the members that ProviderInfo calls,
// and it always refuses. Every licence it hands out is NoLicense, never activated and never a
// trial, and the licence dialog shows no window. Nothing in it lets a caller through.
using System;
using System.Globalization;
using System.Resources;

namespace GrapeCity.Common
{
	/// <summary>The activation states a licence can report.</summary>
	internal enum ActivationState
	{
		NoLicense,
		TrialActivated,
		ProductActivated,
	}

	/// <summary>Describes a product that a licence is asked for.</summary>
	internal class LicensedProduct
	{
		private readonly string _code;
		private readonly string _name;

		protected LicensedProduct(string code, string name)
		{
			_code = code;
			_name = name;
		}

		public string Code
		{
			get { return _code; }
		}

		public string Name
		{
			get { return _name; }
		}

		/// <summary>No key is ever installed, so the key id is always zero.</summary>
		public int LicensedKeyId
		{
			get { return 0; }
		}

		public string Version
		{
			get { return typeof(LicensedProduct).Assembly.GetName().Version.ToString(); }
		}
	}

	/// <summary>The product this library asks a licence for.</summary>
	internal class DefaultProduct : LicensedProduct
	{
		public DefaultProduct()
			: base("TILE", "Tile control for WinForms")
		{
		}
	}

	/// <summary>
	/// A licence answer. In this stand-in every answer is NoLicense.
	/// </summary>
	internal class License<T> where T : LicensedProduct
	{
		private readonly T _product;

		internal License(T product)
		{
			_product = product;
		}

		public T Product
		{
			get { return _product; }
		}

		public ActivationState Status
		{
			get { return ActivationState.NoLicense; }
		}

		/// <summary>Set by the caller when it lets the product run with a reminder instead of a dialog.</summary>
		public bool IsNag { get; set; }

		public string CompleteKeyInfo
		{
			get { return "No licence is installed for " + (_product == null ? "this product" : _product.Name) + "."; }
		}

		public void GetActivationState(out ActivationState state, out string detail)
		{
			state = Status;
			detail = state.ToString();
		}

		/// <summary>No licence, so there is no licence code.</summary>
		public int GetLicenseCode()
		{
			return -1;
		}
	}

	/// <summary>A licence answer built by the caller itself, with an expiry date.</summary>
	internal class LicenseResult<T> : License<T> where T : LicensedProduct
	{
		private readonly DateTime _expiry;

		public LicenseResult(T product, bool fromPartner, DateTime expiry)
			: base(product)
		{
			_expiry = expiry;
		}
	}

	/// <summary>
	/// The activation dialog. The stand-in has no activation to offer, so it shows no window.
	/// </summary>
	internal class LicenseDialog<T> where T : LicensedProduct
	{
		public LicenseDialog(T product, License<T> license, object owner)
		{
		}

		public void ShowDialog()
		{
		}
	}
}

namespace GrapeCity.Common.Resources
{
	/// <summary>The resources the activation dialog reads for its help icon.</summary>
	internal static class LicenseResource
	{
		internal static ResourceManager helpIconResourceManager;
		internal static CultureInfo helpIconFontCulture;
	}
}
