/*
 * Cycles the UISprite on the same object through spriteName at v frames per second of real time.
 */
using UnityEngine;

public class SynchroEffect : MonoBehaviour {
	[LuaInterface.NoToLuaAttribute]
	public string[] spriteName;
	UISprite mSp;
	public int v = 10;

	void Start()
    {
        mSp = gameObject.GetComponent<UISprite>();
    }
	
	// Update is called once per frame
	void Update () {
        float t = RealTime.time;
        // Example: with v at 10, four names and t at 1.25, 12.5 % 4 = 0.5, which gives index 0.
        mSp.spriteName = spriteName[(int)(t*v % spriteName.Length)];
    }
    public void SetSprite(string[] value)
    {
        spriteName = value;
    }
}
