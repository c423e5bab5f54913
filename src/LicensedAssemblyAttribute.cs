/*
 * Decides whether code on the current call stack comes from an assembly matching one of a set of
 * name patterns, each made of semicolon-separated pieces such as a simple name and a
 * PublicKeyToken. Patterns come from a built-in list, flagged true, and from this attribute
 * applied to the executing assembly. The attribute's constructors run when CacheSubstrings reads
 * the attributes, and they add their patterns flagged false. IsCallerAuthorized fills the shared
 * dictionary, then checks every stack frame's assembly against every pattern;
 * ProviderInfo.ResolveLicense skips its license check on a true result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

[AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple=true)]
sealed class LicensedAssemblyAttribute : Attribute
{
    private static IDictionary<string, bool> Substrings
    {
        get { return substrings; }
    }

    /// <summary>
    /// eg. new LicensedAssemblyAttribute("AssemblyName;PublicKeyToken=12345","Assembly2;PublicKeyToken=abcdefg");
    /// </summary>
    public LicensedAssemblyAttribute(params string[] assemblyNameSubstrings)
    {
        // Runs when the attribute is created by reflection; a pattern that is already present has
        // its flag overwritten to false.
        foreach (var substring in assemblyNameSubstrings)
        {
            Substrings[substring] = false;
        }
    }

    internal static bool IsCallerAuthorized()
    {
        // Built-in patterns go in before the attributes are read, so an attribute listing the same
        // pattern turns its flag to false.
        AddDefaultTokens();

        CacheSubstrings();

        // Without a cache (no attributes on the assembly) the answer is false, and both steps
        // above run again on the next call.
        if (cachedSubstrings == null || cachedSubstrings.Count == 0)
            return false;

        var forwarderAssemblyQualifiedName = Assembly.GetExecutingAssembly().FullName;
        if (string.IsNullOrEmpty(forwarderAssemblyQualifiedName))
            return false;

        // Token part of this assembly's name; used with the full name to tell this assembly's own
        // frames apart.
        var forwarderToken = GetAssemblyToken(forwarderAssemblyQualifiedName);
        if(string.IsNullOrEmpty(forwarderToken))
            return false;

        StackFrame[] stackframes = new StackTrace().GetFrames();
        if (stackframes == null || stackframes.Length == 0)
            return false;

        // One matching frame anywhere on the stack is enough.
        return stackframes.Any((stackFrame) => AppyBrandingIfMatches(stackFrame, forwarderAssemblyQualifiedName, forwarderToken));
    }

    private static void AddDefaultTokens()
    {
        if (cachedSubstrings != null) return;

        foreach (var substring in fpTokens)
        {
            Substrings[substring] = true;
        }
    }

    private static void CacheSubstrings()
    {
        if (cachedSubstrings != null)
            return;

        LicensedAssemblyAttribute[] tokenAttrs = null;
        try
        {
            tokenAttrs = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(LicensedAssemblyAttribute), false) as LicensedAssemblyAttribute[];
        }
        catch
        {
        }
        if (tokenAttrs == null || tokenAttrs.Length == 0)
            return;
        if (Substrings.Count == 0)
            return;

        cachedSubstrings = Substrings;
    }

    private static bool AppyBrandingIfMatches(StackFrame stackFrame, string forwarderAssemblyQualifiedName, string forwarderToken)
    {
        var stackFrameAssemblyQualifiedName = GetStackFrameAssemblyQualifiedName(stackFrame);
        if (string.IsNullOrEmpty(stackFrameAssemblyQualifiedName))
            return false;

        string token = GetAssemblyToken(stackFrameAssemblyQualifiedName);
        if (string.IsNullOrEmpty(token))
            return false;

        // For frames from this very assembly, only patterns flagged true can match, which means
        // the built-in ones unless an attribute overwrote them.
        var isThisAssembly = string.Equals(stackFrameAssemblyQualifiedName, forwarderAssemblyQualifiedName) && string.Equals(token, forwarderToken);

        return cachedSubstrings.Any(pair => IsBranded(pair.Key, stackFrameAssemblyQualifiedName, isThisAssembly, pair.Value));
    }

    /// <summary>
    /// Uses the assembly of the method's ReflectedType; any failure along the way gives null, and
    /// the frame does not match.
    /// </summary>
    private static string GetStackFrameAssemblyQualifiedName(StackFrame stackFrame)
    {
        try
        {
            var method = stackFrame.GetMethod();
            if (method == null)
                return null;
            var type = method.ReflectedType;
            if (type == null)
                return null;
            var assembly = type.Assembly;
            if (assembly == null)
                return null;
            return assembly.FullName;
        }
        catch
        {
        }
        return null;
    }

    private static string GetAssemblyToken(string qualifiedName)
    {
        var tokenIndex = qualifiedName.LastIndexOf("PublicKeyToken=", StringComparison.OrdinalIgnoreCase);

        if (tokenIndex == -1)
        {
            return null;
        }

        return qualifiedName.Substring(tokenIndex);
    }

    private static bool IsBranded(string tokenSubstring, string assemblyQualifiedName, bool isThisAssembly, bool allowed)
    {
        if (isThisAssembly && !allowed)
            return false;

        var substrings = tokenSubstring.Split(';');
        if (substrings == null || substrings.Length == 0)
            return false;
        var found = 0;

        foreach (var substring in substrings)
        {
            found = assemblyQualifiedName.IndexOf(substring, found, StringComparison.OrdinalIgnoreCase);
            if (found == -1) break;
            found += substring.Length;
        }
        return found >= 0;
    }

    // Add new FP tokens here as required
    static readonly List<string> fpTokens = [
        "FarPoint.Win.Spread;PublicKeyToken=327c3516b1b18457",
        "FarPoint.Win.Spread;PublicKeyToken=a5fa960294d899e7",
        "GrapeCity.Spreadsheet.WinForms;PublicKeyToken=327c3516b1b18457",
        "GrapeCity.Spreadsheet.WinForms;PublicKeyToken=a5fa960294d899e7",
        "GrapeCity.Win.Spread;PublicKeyToken=327c3516b1b18457",
        "GrapeCity.Win.Spread;PublicKeyToken=a5fa960294d899e7",
        "FarPoint.SpreadDesigner;PublicKeyToken=327c3516b1b18457",
        "FarPoint.SpreadDesigner;PublicKeyToken=a5fa960294d899e7",
        ];

    /// <summary>
    /// Points at the shared dictionary once the attributes have been read. Null means not yet
    /// cached, which also lets AddDefaultTokens run again.
    /// </summary>
    static IDictionary<string, bool> cachedSubstrings = null;
    static readonly IDictionary<string, bool> substrings = new Dictionary<string, bool>();
}
