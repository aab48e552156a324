/// <summary>
/// Kinds of social message shown in the profile popup. Server messages carry the number under
/// "msgt", so the order of the members is their number.
/// </summary>
public enum ProfileMessageType
{
	profileMessageNewBadge,
	profileMessageUserAccept,
	profileMessageUserReject,
	profileMessageUserDelete,
	profileMessageLeveUp,
	profileMessageSpecialCurrency0Received,
	profileMessageSpecialCurrency1Received,
	profileMessageSpecialCurrency2Received,
	profileMessageFromTheDevs,
	profileMessageImportant
}
