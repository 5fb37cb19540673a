using UnityEngine;

//
// Owns Time.timeScale on a track: while locked, a new scale is only remembered, and the last
// Unlock applies it.
//

public class TimeMgr : MonoBehaviour
{
	private static TimeMgr cInst = null;
	public static TimeMgr Inst {
		get { return cInst; }
	}
	
	private int mLockCount = 0;
	private float mUnlockedScale = 1.0f;
	
	public void Lock()
	{
		mLockCount++;
	}
	
	public void Unlock()
	{
		if (mLockCount > 0 && --mLockCount == 0) {
			Time.timeScale = mUnlockedScale;
		}
	}
	
	public void SetUnlockedTimeScale(float scale)
	{
		mUnlockedScale = scale;
		if (mLockCount == 0) {
			Time.timeScale = scale;
		}
	}
	
	private void OnEnable()
	{
		cInst = this;
	}
	
	private void OnDisable()
	{
		// leaving the track lets time run again
		Time.timeScale = mUnlockedScale;
		cInst = null;
	}
}
