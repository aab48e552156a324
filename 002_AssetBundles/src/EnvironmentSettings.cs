/*
 * Holds build configuration as serialized fields on an asset and answers environment questions
 * from a single field. Every IsDevelopmentNN method returns true exactly when appEnvironment
 * equals Development, and every IsProductionNN method returns true exactly when it equals
 * Production. None of the checks keep state or depend on call order, so they give the same answer
 * until the field is changed. The remaining fields are stored as given, with no validation in this
 * class.
 */
using System.Collections.Generic;

using UnityEngine;



/// <summary>
/// A ScriptableObject, so its field values are kept in an asset and read by whatever code holds a
/// reference to it.
/// </summary>
[ System.Serializable ] public class EnvironmentSettings : ScriptableObject
{
	/// <summary>
	/// The only input to every check below. A value that is neither Development nor Production
	/// makes all checks of both kinds return false.
	/// </summary>
	public BuildEnvironment appEnvironment;

	/// <summary>
	/// Kept as free text with this default; nothing here parses or compares versions.
	/// </summary>
	public string appVersion = "0.0.1";

	public AndroidStoreKind androidStoreTarget;

	public string developerSecret = "";

	/// <summary>
	/// Stored as a string rather than a number, so this class never parses it, including the "-1"
	/// default.
	/// </summary>
	public string app42CustomCodeRevision = "-1";

	/// <summary>
	/// This and the other int options below accept any int, since nothing in this class limits
	/// their range.
	/// </summary>
	public int assetBundlesCompressionType;

	/// <summary>
	/// Can be null, empty or hold repeated codes, because no check or cleanup happens here.
	/// </summary>
	public List< LanguageCode > supportedLanguages;

	public int enableLanguagesSupportGeoOverride;

	public int devCdnEditorPullOrigin;

	public int devBackendOpsToolCloseMode;

	public int androidArchitecture;

	public int logToStorage;

	/// <summary>
	/// Tests equality with Development only, so the result flips as soon as appEnvironment is
	/// reassigned. The development checks all share this body, which makes them interchangeable;
	/// editing one changes only its own callers.
	/// </summary>
	public bool IsDevelopment01() => appEnvironment == BuildEnvironment . Development;

	/// <summary>
	/// The production checks share this body. For any single value of appEnvironment, at most one
	/// of the two kinds can be true.
	/// </summary>
	public bool IsProduction01() => appEnvironment == BuildEnvironment . Production;

	public bool IsDevelopment02() => appEnvironment == BuildEnvironment . Development;

	public bool IsDevelopment03() => appEnvironment == BuildEnvironment . Development;

	public bool IsDevelopment04() => appEnvironment == BuildEnvironment . Development;

	public bool IsProduction02() => appEnvironment == BuildEnvironment . Production;

	public bool IsDevelopment05() => appEnvironment == BuildEnvironment . Development;

	public bool IsDevelopment06() => appEnvironment == BuildEnvironment . Development;

	public bool IsProduction03() => appEnvironment == BuildEnvironment . Production;

	public bool IsProduction04() => appEnvironment == BuildEnvironment . Production;

	public bool IsDevelopment07() => appEnvironment == BuildEnvironment . Development;

	public bool IsDevelopment08() => appEnvironment == BuildEnvironment . Development;

	public bool IsDevelopment09() => appEnvironment == BuildEnvironment . Development;

	public bool IsProduction05() => appEnvironment == BuildEnvironment . Production;

	public bool IsProduction06() => appEnvironment == BuildEnvironment . Production;

	public bool IsDevelopment10() => appEnvironment == BuildEnvironment . Development;

	public bool IsDevelopment11() => appEnvironment == BuildEnvironment . Development;

	public bool IsDevelopment12() => appEnvironment == BuildEnvironment . Development;

	public bool IsProduction07() => appEnvironment == BuildEnvironment . Production;

	public bool IsProduction08() => appEnvironment == BuildEnvironment . Production;

	public bool IsProduction09() => appEnvironment == BuildEnvironment . Production;

	public bool IsDevelopment13() => appEnvironment == BuildEnvironment . Development;

	public bool IsDevelopment14() => appEnvironment == BuildEnvironment . Development;

	public bool IsDevelopment15() => appEnvironment == BuildEnvironment . Development;

	public bool IsProduction10() => appEnvironment == BuildEnvironment . Production;

	public bool IsProduction11() => appEnvironment == BuildEnvironment . Production;

	public bool IsProduction12() => appEnvironment == BuildEnvironment . Production;

	public bool IsDevelopment16() => appEnvironment == BuildEnvironment . Development;

	public bool IsDevelopment17() => appEnvironment == BuildEnvironment . Development;

	public bool IsProduction13() => appEnvironment == BuildEnvironment . Production;

	public bool IsDevelopment18() => appEnvironment == BuildEnvironment . Development;

	public bool IsProduction14() => appEnvironment == BuildEnvironment . Production;

	public bool IsDevelopment19() => appEnvironment == BuildEnvironment . Development;

	public bool IsDevelopment20() => appEnvironment == BuildEnvironment . Development;

	public bool IsProduction15() => appEnvironment == BuildEnvironment . Production;

	public bool IsProduction16() => appEnvironment == BuildEnvironment . Production;

	public bool IsDevelopment21() => appEnvironment == BuildEnvironment . Development;

	public bool IsProduction17() => appEnvironment == BuildEnvironment . Production;

	public bool IsDevelopment22() => appEnvironment == BuildEnvironment . Development;

	public bool IsDevelopment23() => appEnvironment == BuildEnvironment . Development;

	public bool IsDevelopment24() => appEnvironment == BuildEnvironment . Development;

	public bool IsDevelopment25() => appEnvironment == BuildEnvironment . Development;

	public bool IsDevelopment26() => appEnvironment == BuildEnvironment . Development;

	public bool IsProduction18() => appEnvironment == BuildEnvironment . Production;

	public bool IsProduction19() => appEnvironment == BuildEnvironment . Production;

	public bool IsProduction20() => appEnvironment == BuildEnvironment . Production;

	public bool IsDevelopment27() => appEnvironment == BuildEnvironment . Development;

	public bool IsDevelopment28() => appEnvironment == BuildEnvironment . Development;

	public bool IsDevelopment29() => appEnvironment == BuildEnvironment . Development;

	public bool IsProduction21() => appEnvironment == BuildEnvironment . Production;

	public bool IsProduction22() => appEnvironment == BuildEnvironment . Production;

	public bool IsProduction23() => appEnvironment == BuildEnvironment . Production;

	public bool IsProduction24() => appEnvironment == BuildEnvironment . Production;

	/// <summary>
	/// Same equality test as the other production checks. It returns false in Development and also
	/// for any value other than Production.
	/// </summary>
	public bool IsProduction25() => appEnvironment == BuildEnvironment . Production;
}
