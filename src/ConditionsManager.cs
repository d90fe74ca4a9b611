/*
 * Counts share-popup trigger events for each game mode and outcome, and tests each count against a
 * target. HWShareConditionManager owns six ConditionCounter objects, one for each pairing of
 * normal, treasure or champ level with success or fail, and every one starts with a target of 3.
 * Its Increase methods skip counting while the player's game level is at or below
 * GameGlobalData.share_function_popup_level. Callers read a counter through its property and test
 * IsGreater or IsMultipleOf on it. ChangeSuccessConditionCount and ChangeFailConditionCount
 * retarget all three counters of one outcome at once.
 */
using UnityEngine;

//공유기능 팝업의 출력 조건에 대한 카운트를 관리합니다.
public class ConditionCounter
{
    private int counter;
    private int condition;

    private bool activated;
    private string name;
    /// <summary>
    /// The counter starts active with a count of zero before its target is set; _name is only
    /// stored.
    /// </summary>
    public ConditionCounter(int _condition, string _name)
    {
        name = _name;
        SetActivate(true);
        Reset();
        SetCondition(_condition);
    }

    public void SetActivate(bool bActivate)
    {
        activated = bActivate;
    }

    public void Reset()
    {
        counter = 0;
    }

    public void IncreaseCount()
    {
        counter++;
    }

    public int Count
    {
        get { return counter; }
    }

    /// <summary>
    /// True at every multiple of the target, so with condition 3 it is true at counts 3, 6 and 9. A
    /// zero count returns false first, because 0 % condition is 0 for any nonzero target.
    /// </summary>
    public bool IsMultipleOf()
    {
        if (counter == 0)
        {
            return false;
        }

        return counter % condition == 0;
    }

    /// <summary>
    /// Unlike IsMultipleOf, this stays true for every count once the target is reached, such as 3,
    /// 4 and 5 with condition 3, until Reset is called.
    /// </summary>
    public bool IsGreater()
    {
        return counter >= condition;
    }

    /// <summary>
    /// Only the target changes and the current count is kept. Lowering the target below the count
    /// therefore makes IsGreater true at once.
    /// </summary>
    public void SetCondition(int newCondition)
    {
        condition = newCondition;
    }

}

public class HWShareConditionManager
{
	private ConditionCounter normalSuccessCounter;
	private ConditionCounter treasureSuccessCounter;
	private ConditionCounter champSuccessCounter;

	private ConditionCounter normalFailCounter;
	private ConditionCounter treasureFailCounter;
	private ConditionCounter champFailCounter;

	/// <summary>
	/// Written by SetNoMoreMoveClear and read through IsNoMoreMoveClear, which applies the same
	/// level gate as the counters.
	/// </summary>
	private bool isNoMoreMoveClear;
    private bool isActivated = true;

    private static readonly int CONTINUOUS_SUCCESS_COUNT = 3;
    private static readonly int CONTINUOUS_FAIL_COUNT = 3;

    /// <summary>
    /// These hold the targets the counters use so callers can read them; the Change methods update
    /// them together with the counters.
    /// </summary>
    private int successTargetCount = CONTINUOUS_SUCCESS_COUNT;
    private int failTargetCOunt = CONTINUOUS_FAIL_COUNT;

    public HWShareConditionManager() {
		normalSuccessCounter 	=	new ConditionCounter(CONTINUOUS_SUCCESS_COUNT, "Normal Success");
		treasureSuccessCounter	=	new ConditionCounter(CONTINUOUS_SUCCESS_COUNT, "Treasure Success");
		champSuccessCounter		=	new ConditionCounter(CONTINUOUS_SUCCESS_COUNT, "Champ Success");

		normalFailCounter   	=	new ConditionCounter(CONTINUOUS_FAIL_COUNT, "Normal Fail");
		treasureFailCounter 	=	new ConditionCounter(CONTINUOUS_FAIL_COUNT, "Treasure Fail");
		champFailCounter		=	new ConditionCounter(CONTINUOUS_FAIL_COUNT, "Champ Fail");
	}

    public bool IsActivated {
        get { return isActivated;}
    }

    //일반 성공 카운트
    public ConditionCounter NormalSuccess
	{
		get	{	return normalSuccessCounter;}	
	}

	/// <summary>
	/// Returns without counting while the player's game_level is at or below the share popup level.
	/// For example, level 10 with popup level 10 adds nothing. The same gate repeats in every
	/// Increase method.
	/// </summary>
	public void IncreaseNormalSuccessCount()
	{
		 if (Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.share_function_popup_level) {
		 	return;
		 }

		normalSuccessCounter.IncreaseCount();
	}

	//보물 퍼즐 성공 카운트
	public ConditionCounter TreasureSuccess
	{
		get		{	return treasureSuccessCounter;}	
	}

	public void IncreaseTreasureSuccessCount()
	{
			if (Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.share_function_popup_level) {
		 	return;
		 }
		treasureSuccessCounter.IncreaseCount();
	}

	public ConditionCounter ChampSuccess
	{
		get		{	return champSuccessCounter;}	
	}

	public void IncreaseChampSuccessCount()
	{
		if (Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.share_function_popup_level) {
		 	return;
		 }
		champSuccessCounter.IncreaseCount();
	}

	//일반 실패 카운트
	public ConditionCounter NormalFail
	{
		get		{	return normalFailCounter;}	
	}

	public void IncreaseNormalFailCount()
	{
		if (Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.share_function_popup_level) {
		 	return;
		 }
		normalFailCounter.IncreaseCount();
	}

	//보물 퍼즐 실패 카운트
	public ConditionCounter TreasureFail
	{
		get		{	return treasureFailCounter;}	
	}

	public void IncreaseTreasureFailCount()
	{
		if (Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.share_function_popup_level) {
		 	return;
		 }
		treasureFailCounter.IncreaseCount();
	}

	public ConditionCounter ChampFail
	{
		get		{	return champFailCounter;}	
	}

	public void IncreaseChampFailCount()
	{
	 	if (Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.share_function_popup_level) {
		 	return;
		 }
		//턴내로 클리어 하지 못함
		champFailCounter.IncreaseCount();
	}

    //남은 무브 0으로 클리어
    public bool IsNoMoreMoveClear 
    {
    	get 
    	{ 
    		// Below or at the popup level this reads false even if SetNoMoreMoveClear stored true.
    		if (Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.share_function_popup_level) {
		 		return false;
		 	}
		 	return isNoMoreMoveClear;
	 	}
    }

    public void SetNoMoreMoveClear(bool bValue)
    {
        isNoMoreMoveClear = bValue;
        if (isNoMoreMoveClear) {
        	Debug.Log("[HW] 남은 무브 0 으로 클리어 ");
        }
    }

    /// <summary>
    /// Stores the flag here and passes it to each of the six counters.
    /// </summary>
    public void SetActivated(bool bActivate) {
        Debug.LogFormat("[HW] SetActivated : {0}", bActivate);
        isActivated = bActivate;
        
        normalSuccessCounter.SetActivate(isActivated);
        treasureSuccessCounter.SetActivate(isActivated);
        champSuccessCounter.SetActivate(isActivated);

        normalFailCounter.SetActivate(isActivated);
        treasureFailCounter.SetActivate(isActivated);
        champFailCounter.SetActivate(isActivated);
    }

    public int SuccessTargetCount {
        get { return successTargetCount;}
    }

    public int FailTargetCount {
        get { return failTargetCOunt;}
    }

    /// <summary>
    /// Updates the stored success target and all three success counters without resetting their
    /// counts; ChangeFailConditionCount does the same for the fail side.
    /// </summary>
    public void ChangeSuccessConditionCount(int value) {
        Debug.LogFormat("[HW] ChangeSuccessCount : {0}", value);
        successTargetCount = value;
        normalSuccessCounter.SetCondition(value);
        treasureSuccessCounter.SetCondition(value);
        champSuccessCounter.SetCondition(value);
    }
    public void ChangeFailConditionCount(int value) {
        Debug.LogFormat("[HW] ChangeFailCount : {0}", value);
        failTargetCOunt = value;
        normalFailCounter.SetCondition(value);
        treasureFailCounter.SetCondition(value);
        champFailCounter.SetCondition(value);
    }




}
