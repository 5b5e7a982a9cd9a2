#pragma warning disable

[System.CodeDom.Compiler.GeneratedCodeAttribute("Nerdbank.GitVersioning.Tasks", "3.3.37.35081")]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
static class ThisAssembly
{
    internal const global::System.String AssemblyVersion = "1.0.0.0";
    internal const global::System.String AssemblyFileVersion = "1.0.13.18543";
    internal const global::System.String AssemblyInformationalVersion = "1.0.13+6f482aaf4b";
    internal const global::System.String AssemblyName = "Brarovo.Front.Api.ComBumpBar";
    internal const global::System.String AssemblyTitle = "Brarovo.Front.Api.ComBumpBar";
    internal const global::System.String AssemblyConfiguration = "Release";
    internal const global::System.String GitCommitId = "6f482aaf4b886c101e44488e343b69aad2c483fe";
    internal static readonly global::System.DateTime GitCommitDate = new global::System.DateTime(638278870720000000L, global::System.DateTimeKind.Utc);
    internal const global::System.Boolean IsPublicRelease = true;
    internal const global::System.Boolean IsPrerelease = false;
    /// <summary>
    /// Gets the root namespace inferred from Directory.Build.props (if any).
    /// </summary>
    internal const System.String RootNamespace = "Brarovo.Front.Api.ComBumpBar";
}
