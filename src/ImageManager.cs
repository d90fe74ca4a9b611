using UnityEngine;

/// <summary>
/// The game's sprite and texture tables, indexed as the UI and the board read them. Each entry is
/// loaded from Resources/Images by its table name and index.
/// </summary>
public class ImageManager : Singleton<ImageManager>
{
	protected ImageManager() { }

	// Blocks: NormalBlock[color], SpecialBlock[blockType * 8 + color] and [48], randomBoxImage[color - 1]
	public Sprite[] NormalBlock;
	public Sprite[] SpecialBlock;
	public Sprite[] randomBoxImage;

	// Items and packages: ItemIconImage[0..12], earnItemImage[0..10], BoosterItemImage[item id], PackageItemImage[pid - 1],
	// TreasureRewardIconImage[0..12], CoinPackageImage[pid - 12] for pids 12..16, CoinTagImage[0..1]
	public Sprite[] ItemIconImage;
	public Sprite[] earnItemImage;
	public Sprite[] BoosterItemImage;
	public Sprite[] PackageItemImage;
	public Sprite[] TreasureRewardIconImage;
	public Sprite[] CoinPackageImage;
	public Sprite[] CoinTagImage;

	// Gacha balls by GachaPopup.BallImageType, welcome-back boxes by eBoxType, event missions by mission type
	public Sprite[] GachaBallUpImage;
	public Sprite[] GachaBallDownImage;
	public Sprite[] WelcomebackRewardBox;
	public Sprite[] EventMissionIcons;
	public Sprite EventMissionShareIOS;

	// Profiles: DummyImage[0..9], userFrameImage[0..2]
	public Texture2D[] DummyImage;
	public Texture2D textureDefaultPic;
	public Sprite defaultPortrait;
	public Sprite[] userFrameImage;

	void Awake()
	{
		NormalBlock = LoadSprites("NormalBlock", 8);
		SpecialBlock = LoadSprites("SpecialBlock", 49);
		randomBoxImage = LoadSprites("RandomBox", 7);
		ItemIconImage = LoadSprites("ItemIcon", 13);
		earnItemImage = LoadSprites("EarnItem", 11);
		BoosterItemImage = LoadSprites("BoosterItem", 16);
		PackageItemImage = LoadSprites("PackageItem", 13);
		TreasureRewardIconImage = LoadSprites("TreasureRewardIcon", 13);
		CoinPackageImage = LoadSprites("CoinPackage", 5);
		CoinTagImage = LoadSprites("CoinTag", 2);
		GachaBallUpImage = LoadSprites("GachaBallUp", 3);
		GachaBallDownImage = LoadSprites("GachaBallDown", 3);
		WelcomebackRewardBox = LoadSprites("WelcomebackRewardBox", 2);
		EventMissionIcons = LoadSprites("EventMissionIcon", 7);
		EventMissionShareIOS = Resources.Load<Sprite>("Images/EventMissionShareIOS");
		userFrameImage = LoadSprites("UserFrame", 3);
		defaultPortrait = Resources.Load<Sprite>("Images/DefaultPortrait");
		textureDefaultPic = Resources.Load<Texture2D>("Images/DefaultPic");
		DummyImage = new Texture2D[10];
		for (int i = 0; i < DummyImage.Length; i++)
		{
			DummyImage[i] = Resources.Load<Texture2D>("Images/DummyImage_" + i);
		}
	}

	private static Sprite[] LoadSprites(string tableName, int count)
	{
		Sprite[] sprites = new Sprite[count];
		for (int i = 0; i < count; i++)
		{
			sprites[i] = Resources.Load<Sprite>("Images/" + tableName + "_" + i);
		}
		return sprites;
	}

	/// <summary>
	/// The icon of an item or costume id.
	/// </summary>
	public Sprite GetIconImage(int id)
	{
		return Resources.Load<Sprite>("Images/Icon_" + id);
	}

	/// <summary>
	/// The badge of a costume card grade.
	/// </summary>
	public Sprite GetGradeImage(string grade)
	{
		return Resources.Load<Sprite>("Images/Grade_" + grade);
	}

	public Sprite GetGradeBackImage(string grade)
	{
		return Resources.Load<Sprite>("Images/GradeBack_" + grade);
	}
}
