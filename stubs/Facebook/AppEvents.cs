// Stand-in for the Facebook SDK's standard app event and parameter names (Facebook.Unity).
namespace Facebook.Unity
{
	/// <summary>
	/// This holds only some of the SDK's event names.
	/// </summary>
	public static class AppEventName
	{
		public const string AchievedLevel = "fb_mobile_level_achieved";
		public const string ActivatedApp = "fb_mobile_activate_app";
		public const string CompletedRegistration = "fb_mobile_complete_registration";
		public const string CompletedTutorial = "fb_mobile_tutorial_completion";
		public const string InitiatedCheckout = "fb_mobile_initiated_checkout";
		public const string Purchased = "fb_mobile_purchase";
		public const string SpentCredits = "fb_mobile_spent_credits";
		public const string UnlockedAchievement = "fb_mobile_achievement_unlocked";
		public const string ViewedContent = "fb_mobile_content_view";
	}

	public static class AppEventParameterName
	{
		public const string ContentID = "fb_content_id";
		public const string ContentType = "fb_content_type";
		public const string Currency = "fb_currency";
		public const string Description = "fb_description";
		public const string Level = "fb_level";
		public const string NumItems = "fb_num_items";
		public const string RegistrationMethod = "fb_registration_method";
		public const string Success = "fb_success";
	}
}
