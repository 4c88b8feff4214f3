using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Provides programmatic access to the assembly version details specified via MSBuild.
/// </summary>
[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.7.115.8147")]
[ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    /// <summary>
    /// Gets the value of the <c>Configuration</c> MSBuild property.
    /// </summary>
    internal const string AssemblyConfiguration = "Release";

    /// <summary>
    /// Gets the value of the <c>Version</c> MSBuild property.
    /// </summary>
    internal const string AssemblyFileVersion = "1.0.134.8242";

    /// <summary>
    /// Gets the value of the <c>InformationalVersion</c> MSBuild property.
    /// </summary>
    internal const string AssemblyInformationalVersion = "1.0.134+2032b1e515";

    /// <summary>
    /// Gets the value of the <c>AssemblyName</c> MSBuild property.
    /// </summary>
    internal const string AssemblyName = "Brarovo.Front.Api.DatecsCashRegisterPlugin";

    /// <summary>
    /// Gets the value of the <c>AssemblyTitle</c> MSBuild property.
    /// </summary>
    internal const string AssemblyTitle = "Brarovo.Front.Api.DatecsCashRegisterPlugin";

    /// <summary>
    /// Gets the value of the <c>AssemblyVersion</c> MSBuild property.
    /// </summary>
    internal const string AssemblyVersion = "1.0.134.8242";

    /// <summary>
    /// Indicates the full Git commit hash, if available.
    /// </summary>
    internal const string GitCommitId = "2032b1e5156ceed094c28d64b69279ca2129596c";

    /// <summary>
    /// Indicates whether this is a prerelease version.
    /// </summary>
    internal const bool IsPrerelease = false;

    /// <summary>
    /// Whether the build occurred in a public context.
    /// </summary>
    internal const bool IsPublicRelease = true;

    /// <summary>
    /// Gets the value of the <c>RootNamespace</c> MSBuild property.
    /// </summary>
    internal const string RootNamespace = "Brarovo.Front.Api.DatecsCashRegisterPlugin";

    internal static readonly System.DateTime GitCommitAuthorDate = new System.DateTime(639183162050000000L, System.DateTimeKind.Utc);
    internal static readonly System.DateTime GitCommitDate = new System.DateTime(639183162050000000L, System.DateTimeKind.Utc);
}
