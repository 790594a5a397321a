[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.9.50.28654")]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
static class ThisAssembly
{
	internal const string AssemblyConfiguration = "Release";
	internal const string AssemblyFileVersion = "1.0.14.51249";
	internal const string AssemblyInformationalVersion = "1.0.14+c831c5b548";
	internal const string AssemblyName = "Brarovo.Front.Api.FpoKyrgyzstanPlugin";
	internal const string AssemblyTitle = "Brarovo.Front.Api.FpoKyrgyzstanPlugin";
	internal const string AssemblyVersion = "1.0.0.0";
	internal const string GitCommitId = "c831c5b5482e5069a16656510f043aa2a7f03914";
	internal const bool IsPrerelease = false;
	internal const bool IsPublicRelease = false;
	internal const string RootNamespace = "Brarovo.Front.Api.FpoKyrgyzstanPlugin";
	internal static readonly System.DateTime GitCommitAuthorDate = new System.DateTime(639131544670000000L, System.DateTimeKind.Utc);
	internal static readonly System.DateTime GitCommitDate = new System.DateTime(639131544670000000L, System.DateTimeKind.Utc);
}
