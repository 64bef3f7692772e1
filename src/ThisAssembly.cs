using System;
using System.Reflection;

[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.4.216.537")]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    /// <summary>
    /// The version of the assembly as a string.
    /// </summary>
    internal const string AssemblyVersion = "4.0.5.63022";
    /// <summary>
    /// The full semantic version information of the assembly.
    /// </summary>
    internal const string AssemblyInformationalVersion = "4.0.5+2ef63cc651";
    /// <summary>
    /// The textual equivalent of the assembly description string, but suitable for human parsing.
    /// </summary>
    internal const string AssemblyFileVersion = "4.0.5.63022";
    /// <summary>
    /// The configuration of the project building the assembly.
    /// </summary>
    internal const string AssemblyConfiguration = "Release";
    /// <summary>
    /// The full commit hash from git used to produce the underlying binary.
    /// </summary>
    internal const string GitCommitId = "2ef63cc651c64d613fc9077187729b02ba7aedbe";
    /// <summary>
    /// The date field from the HEAD commit.
    /// </summary>
    internal static readonly System.DateTime GitCommitDate = new System.DateTime(637704844380000000L, System.DateTimeKind.Utc);
    /// <summary>
    /// The value of the $(Nerdbank.GitVersioning.IsPreRelease) property if defined; otherwise, <c>false</c>.
    /// </summary>
    internal const bool IsPrerelease = false;
    /// <summary>
    /// The value of the $(Nerdbank.GitVersioning.IsPublicRelease) property if defined; otherwise, <c>false</c>.
    /// </summary>
    internal const bool IsPublicRelease = false;
    /// <summary>
    /// The value of the assembly's defaultNamespace as passed into the generator.
    /// </summary>
    internal const string RootNamespace = "Ixdalin.Intrusion.Infrastructure";
    /// <summary>
    /// The name of the assembly.
    /// </summary>
    internal const string AssemblyName = "Ixdalin.Intrusion.Infrastructure";
    /// <summary>
    /// The name of the assembly.
    /// </summary>
    internal const string AssemblyTitle = "Ixdalin.Intrusion.Infrastructure";
}
