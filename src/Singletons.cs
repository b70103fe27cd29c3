/// <summary>
/// The one instance of each manager; each Awake sets its own.
/// </summary>
public static class Singletons {
	public static Tutorial tut;
	public static SpaceMap space;
	public static Player pl;
	public static DataManager dm;
	public static ItemManager im;
	public static CrewManager cm;
	public static BonusManager bm;
	public static TopBar top;
	public static ShopManager sm;
	public static Purchaser pc;
	public static BottomNav bn;
	public static EventManager em;
}
