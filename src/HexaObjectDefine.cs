/// <summary>
/// Kinds of board blocks, their colours and obstacles, as the level data numbers them (0 is a plain
/// block with no colour and no obstacle). Used with "using static HexaObjectDefine".
/// </summary>
public class HexaObjectDefine
{
	/// <summary>
	/// Special block sprites take eight slots per type from SpecialBlock[type * 8]; the rainbow
	/// block has slot 48.
	/// </summary>
	public enum BlockType
	{
		Normal,
		Stripe1,
		Stripe2,
		Stripe3,
		Triangle,
		Star,
		Rainbow,
		HeartBlock,
	}

	/// <summary>
	/// Block colours 1 to 7 index the block sprites; None leaves the colour to chance.
	/// </summary>
	public enum ColorType
	{
		None = 0,
		White = 8,
		Star = 9,
	}

	public enum ObstacleType
	{
		PocketBall = 1,
		Chains,
		Pierrot,
		TopSpin,
		Tick,
		Pack,
		Cushion,
		Bubble,
		Bunny,
	}
}
