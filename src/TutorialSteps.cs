/// <summary>
/// Indexes into PlayerData.tutorialSteps, as Tutorial sets them.
/// </summary>
public enum TutorialSteps {
	CREW_SEEN = 3,
	BONUS_SEEN = 4,
	SHOP_SEEN = 6,
	ERACHUN_SEEN = 10
}
