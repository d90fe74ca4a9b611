// Stand-in for Unity's SocialPlatforms and Timeline namespaces, which the game imports but whose types it doesn't use.
namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser { }
}

namespace UnityEngine.Timeline
{
	public class TimelineAsset : ScriptableObject { }
}
