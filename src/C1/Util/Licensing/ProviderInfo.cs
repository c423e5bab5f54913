/*
 * Resolves and caches the license for the product's controls and shows the activation dialog.
 * Requests enter through GetLicense or RequestLicense and end in ResolveLicense. ResolveLicense
 * first lets authorized calling assemblies through, then handles two design-time or test host
 * processes separately, and otherwise asks the license manager and caches the result in
 * _lastLicenseInfo. The _showSplash flag records that the dialog or nag marking has already
 * happened; after that the cached result is returned directly. The about-box and license-data
 * helpers read that cache and request a license only when it is empty.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using C1.Util.Licensing;
using GrapeCity.Common;
using GrapeCity.Common.Resources;
using System.Globalization;

namespace C1.Util.Licensing
{
	internal class ProviderInfo
	{
		public License<LicensedProduct> GetLicense(Type type, object instance, bool runtime)
		{
			return RequestLicense(type, instance);
		}
		
		/// <summary>
		/// Always lets ResolveLicense show the activation dialog; whether it appears also depends
		/// on Environment.UserInteractive.
		/// </summary>
		internal static License<LicensedProduct> RequestLicense(Type type, object instance)
		{
			return ResolveLicense(type, instance, true);
		}
		
		/// <summary>
		/// Its code is set as the license manager's preferred code before each lookup, and it is
		/// the product the about-box dialogs start from.
		/// </summary>
		private static LicensedProduct Product = new DefaultProduct();

		/// <summary>
		/// Set once the dialog has been shown, the result has been marked as a nag, or a full
		/// product activation was seen. From then on ResolveLicense returns _lastLicenseInfo
		/// without asking the license manager again.
		/// </summary>
		private static bool _showSplash = false;
		private static License<LicensedProduct> _lastLicenseInfo = null;
		
		/// <summary>
		/// Matches a full assembly name by its simple-name prefix and its trailing
		/// "PublicKeyToken=" plus the given token; a null name gives false.
		/// </summary>
		internal static bool IsMatchingAssembly(string assemblyName, string start, string end)
		{
			return assemblyName != null && 
				assemblyName.StartsWith(start) && 
				assemblyName.EndsWith("PublicKeyToken=" + end);
		}

		internal static License<LicensedProduct> ResolveLicense(Type type, object instance, bool showException)
		{
			// If any assembly on the call stack matches a LicensedAssemblyAttribute pattern, every
			// check below is skipped and the result is built without the license manager.
			if (LicensedAssemblyAttribute.IsCallerAuthorized())
				return new LicenseResult<LicensedProduct>(null, true, DateTime.MinValue);

			string name = Assembly.GetEntryAssembly()?.FullName;
			// Only the entry assembly is checked, so this branch applies when one of these two
			// hosts started the process.
			bool isDesignServerAssembly = IsMatchingAssembly(name, "DesignToolsServer", "31bf3856ad364e35") || IsMatchingAssembly(name, "testhost", "b03f5f7f11d50a3a");

			GrapeCity.Common.ActivationState status = GrapeCity.Common.ActivationState.NoLicense;

			if (isDesignServerAssembly)//here is the assembly name of Design Server.
			{
				Licensing.LicenseManager.PreferredProductCode = Product.Code;
				License<LicensedProduct> licenseInfoForDesignServer = Licensing.LicenseManager.GetLicenseInfo();
				string detailStatusForDesignServer = "";
				if (licenseInfoForDesignServer != null)
				{
					licenseInfoForDesignServer.GetActivationState(out status, out detailStatusForDesignServer);
				}

				// Here a missing license, or a detail status containing "Expired", throws; the
				// dialog is shown first only when no license info came back at all.
				if (licenseInfoForDesignServer == null || detailStatusForDesignServer.Contains("Expired"))
				{
					if (licenseInfoForDesignServer == null)
					{
						var productInfo = Licensing.LicenseManager.GetProductInfo(new DefaultProduct(), false);
						ShowActivationForm(productInfo.Product, productInfo.Status, productInfo);
					}

					throw new LicenseException(type);
				}

				_lastLicenseInfo = licenseInfoForDesignServer;
				return licenseInfoForDesignServer;
			}

			if (_lastLicenseInfo != null && _showSplash)
				return _lastLicenseInfo;

			License<LicensedProduct> licensesInfo = GetProductModuleLicense();

			status = licensesInfo.Status;
			// The dialog or the nag marking happens at most once. If the dialog cannot be shown
			// (no exception wanted, or a non-interactive session), the result is marked IsNag
			// instead, and either way _showSplash ends up true.
			if (status != ActivationState.ProductActivated && !_showSplash)
			{
				if (showException && Environment.UserInteractive)
				{
					_showSplash = true;
					ShowActivationForm(licensesInfo.Product, status, licensesInfo);
				}
				if (!_showSplash)
				{
					licensesInfo.IsNag = true;
					_showSplash = true;
				}
			}

			_lastLicenseInfo = licensesInfo;

			// Only full or trial activations are returned; any other state throws with the key
			// info. A full activation also sets _showSplash, so later calls reuse the cache.
			switch (status)
			{
				case ActivationState.ProductActivated:
				case ActivationState.TrialActivated:
					_showSplash |= status == ActivationState.ProductActivated;
					return licensesInfo;
			}
			throw new LicenseException(type, instance, licensesInfo.CompleteKeyInfo);
		}

		internal static string GetAboutBoxLicenseData(Type type, object instance)
		{
			string info = null;
			// Reuses the cached result when there is one; otherwise it resolves a license, which
			// may show the dialog or throw.
			License<LicensedProduct> licInfo = _lastLicenseInfo != null ? _lastLicenseInfo : RequestLicense(type, instance);

			if (licInfo != null)
			{
				// Formats as name;status;code, e.g. a trial gives the product name, then
				// "TrialActivated", then the license code.
				info = licInfo.Product.Name + ";" + licInfo.Status.ToString() + ";" + licInfo.GetLicenseCode().ToString();
			}
			else
			{
				// Fixed no-license value in the same three-part format.
				info = "VelteNor WinForms;NoLicense;-1";
			}
			return info;
		}

		internal static string[] GetLicenseData(Type type, object instance)
		{

			License<LicensedProduct> licInfo = _lastLicenseInfo != null ? _lastLicenseInfo : RequestLicense(type, instance);
			if (licInfo != null)
			{
				// NativeData and BaseDate are read by reflection as public instance properties of
				// the runtime type; a missing property or a null value leaves that entry null.
				string nativeDate = licInfo.GetType().GetProperty("NativeData", BindingFlags.Public | BindingFlags.Instance)
					?.GetValue(licInfo)?.ToString();

				string baseDate = licInfo.GetType().GetProperty("BaseDate", BindingFlags.Public | BindingFlags.Instance)
					?.GetValue(licInfo)?.ToString();
				string name = licInfo.Product.Name;
				string license = licInfo.Product.LicensedKeyId.ToString();
				string ver = licInfo.Product.Version;
				// Callers rely on this order: native date, base date, product name, licensed key
				// id, version.
				string[] licdata = new string[] { nativeDate, baseDate, name, license, ver };

				return licdata;
			}
			return null;
		}

		/// <summary>
		/// Shows the dialog for the cached license only when the instance's type hierarchy contains
		/// a type from a product assembly.
		/// </summary>
		internal static void ShowAboutBox(object instance)
		{
			Type t = FindLicensedType(instance);
			if (t != (Type)null)
				ShowLicenseInfo(t, _lastLicenseInfo);
		}

		private static void ShowLicenseInfo(Type type, License<LicensedProduct> licInfo)
		{
			ShowActivationForm(Product, licInfo.Status, licInfo);
		}

		internal static void ShowDialogFor(Type type, License<LicensedProduct> licInfo, bool showSplash)
		{
			ShowActivationForm(Product, licInfo.Status, licInfo);
		}

		internal static Type FindLicensedType(object instance)
		{
			// Walks from the runtime type toward its bases, stopping before object, and returns
			// the most derived type whose assembly qualifies.
			for (Type t = instance.GetType(); 
				t != (Type)null && t != typeof(object); 
				t = t.BaseType)
			{
				if (IsProductAssembly(t.Assembly))
					return t;
			}
			return null;
		}

		private static bool IsProductAssembly(Assembly a)
		{
			foreach (object attr in a.GetCustomAttributes(false))
			{
				// Compared by simple type name only, so any attribute class named
				// C1ProductInfoAttribute counts, whatever its namespace.
				if (attr.GetType().Name == "C1ProductInfoAttribute")
					return true;
			}
			return false;
		}

		private static License<LicensedProduct> GetProductModuleLicense()
		{
			// The preferred code is a static property of LicenseManager, so it is set again before
			// every lookup.
			Licensing.LicenseManager.PreferredProductCode = Product.Code;
			return Licensing.LicenseManager.GetLicenseInfo(Product);
		}

		protected static void ShowActivationForm(LicensedProduct product, GrapeCity.Common.ActivationState status, License<LicensedProduct> licInfo)
		{
			// For a Japanese UI culture, the dialog's help-icon resources and font culture are
			// switched to the Japanese resource set before the dialog is built.
			if (CultureInfo.CurrentUICulture.Name == "ja-JP")
			{
				LicenseResource.helpIconResourceManager = new System.Resources.ResourceManager("GrapeCity.Common.Resources.ja.LicenseResource",
					Assembly.GetExecutingAssembly());
				LicenseResource.helpIconFontCulture = new System.Globalization.CultureInfo("ja");
			}
			

			if (licInfo != null)
			{
				// The license's own product takes precedence over the product passed in.
				product = licInfo.Product;
			}

			// ShowDialog is modal and blocks the calling thread until the user closes it, so
			// ResolveLicense waits here.
			new LicenseDialog<LicensedProduct>(product, licInfo, null).ShowDialog();
		}
	}
}

namespace C1.Util.Licensing
{
	/// <summary>
	/// Carries a product code and GUID; several may sit on one assembly or class, and
	/// ProviderInfo.IsProductAssembly looks for it by name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, Inherited = false, AllowMultiple = true)]
	internal class C1ProductInfoAttribute: Attribute {
		private string _productCode;
		private string _productGUID;

		public C1ProductInfoAttribute(string productCode, string productGUID) {
			_productCode = productCode;
			_productGUID = productGUID;
		}
		public string ProductCode {
			get {
				return _productCode;
			}
		}
		public string ProductGUID {
			get {
				return _productGUID;
			}
		}
		/// <summary>
		/// Gets all product info attributs on this assembly
		/// </summary>
		public static C1ProductInfoAttribute[] GetProductInfoAttributes() {
			// Reads the instances applied directly to the executing assembly, without inherited
			// ones.
			return Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(C1ProductInfoAttribute), false) as C1ProductInfoAttribute[];
		}
	}
}
