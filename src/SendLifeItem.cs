/// <summary>
/// A friend row of the send-life list: name, picture and the check that picks the friend; it is
/// the invitation row (InviteListItem) used with message type 0, which hides its own send button.
/// </summary>
public class SendLifeItem : InviteListItem
{
}
