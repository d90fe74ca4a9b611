using System;
using System.IO;

/// <summary>
/// 레벨 데이터에서 블럭 데이터를 관리한다.
/// </summary>
public class BlockDataObject
{
	/// <summary>
	/// 블럭 타입.
	/// </summary>
	public short blockType { get; set; }
	
	/// <summary>
	/// 컬러 타입.
	/// </summary>
	public short colorType { get; set; }
	
	/// <summary>
	/// 장애물 타입.
	/// </summary>
	public short obstacleType { get; set; }

	/// <summary>
	/// 장애물 Display 타입.
	/// </summary>
	public short obstacleLayerType	{ get; set; }	

	/// <summary>
	/// X 좌표.
	/// </summary>
	public short positionX { get; set; }
	
	/// <summary>
	/// Y 좌표.
	/// </summary>
	public short positionY { get; set; }
	
	/// <summary>
	/// 장애물 여부.
	/// </summary>
	public bool isObstacle { get; set; }
	
	/// <summary>
	/// 스왑 가능 여부.
	/// </summary>
	public bool isSwappable { get; set; }
	
	/// <summary>
	/// 셔플 가능 여부.
	/// </summary>
	public bool isShufflable { get; set; }
	
	/// <summary>
	/// 떨어지는 블럭 여부.
	/// </summary>
	public bool isDroppable { get; set; }

	/// <summary>
	/// 해당 블럭이 활성화된 게임 모드.
	/// </summary>
	public short modeIndex  { get; set; }
	
	/// <summary>
	/// 직렬화.
	/// </summary>
	/// <param name="data">대상 객체.</param>
	/// <returns>직렬화 결과.</returns>
	public static string Serialize(BlockDataObject data)
	{
		string result = string.Empty;
		
		using (MemoryStream m = new MemoryStream())
		{
			// The field order must match DeSerialize exactly. obstacleLayerType is written last
			// even though it is declared fourth.
			BinaryWriter writer = new BinaryWriter(m);
			
			writer.Write(data.blockType);
			writer.Write(data.colorType);
			writer.Write(data.obstacleType);
			writer.Write(data.positionX);
			writer.Write(data.positionY);
			writer.Write(data.isObstacle);
			writer.Write(data.isSwappable);
			writer.Write(data.isShufflable);
			writer.Write(data.isDroppable);
			writer.Write(data.modeIndex);
			writer.Write(data.obstacleLayerType);			
			
			writer.Flush();
			
			// Rewinds the stream so the written bytes can be read back for encoding.
			m.Position = 0;
			
			BinaryReader reader = new BinaryReader(m);
			
			// Eleven fields are written: seven shorts and four bools, 18 bytes in total, which
			// encode to 24 Base64 characters.
			byte[] bytes = reader.ReadBytes(Convert.ToInt32(m.Length));
			
			result = Convert.ToBase64String(bytes);
			
			writer.Close();
			reader.Close();
		}
		
		return result;
	}
	
	/// <summary>
	/// 역직렬화.
	/// </summary>
	/// <param name="base64DataString">대상 화일.</param>
	/// <returns>역직렬화 결과.</returns>
	public static BlockDataObject DeSerialize(string base64DataString)
	{
		BlockDataObject result = null;
		
		// Invalid Base64 throws here, and input that is too short throws when the reads run past
		// the end.
		using (MemoryStream m = new MemoryStream(Convert.FromBase64String(base64DataString)))
		{
			BinaryReader reader = new BinaryReader(m);
			
			result = new BlockDataObject();
			
			result.blockType = reader.ReadInt16();
			result.colorType = reader.ReadInt16();
			result.obstacleType = reader.ReadInt16();
			result.positionX = reader.ReadInt16();
			result.positionY = reader.ReadInt16();
			result.isObstacle = reader.ReadBoolean();
			result.isSwappable = reader.ReadBoolean();
			result.isShufflable = reader.ReadBoolean();
			result.isDroppable = reader.ReadBoolean();
			// Reads in the same order as Serialize: modeIndex, then obstacleLayerType.
			result.modeIndex = reader.ReadInt16();
			result.obstacleLayerType = reader.ReadInt16();
			
			reader.Close();
		}
		
		return result;
	}
}
