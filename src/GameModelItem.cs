/*
 * Marks a pooled model instance: it shows or hides its own GameObject and hands itself back to the
 * GameModelPool assigned through modelPool, so that the pool can free it for reuse or destroy it.
 */
using UnityEngine;

public class GameModelItem : MonoBehaviour {

	//资源路径
	protected string m_modelUrl;
	//池对象类型
	protected int m_itemPoolType;
	//模型池引用
	protected GameModelPool m_modelPool;
	//是否是池中可用项
	protected bool m_freeInPool;

	public void HideItem() {
		this.gameObject.SetActive(false);
	}

	public void ShowItem() {
		this.gameObject.SetActive(true);
	}

	public bool IsShow() {
		return this.gameObject.activeSelf;
	}

	/// <summary>
	/// Release and Destroy both dereference m_modelPool without a check, so modelPool must be set
	/// before either is called.
	/// </summary>
	public void Release() {
		m_modelPool.FreeModel(this);
	}

	public void Destroy() {
		m_modelPool.DestroyModel(this);
	}

	//-------------------------属性----------------------------------------
	public string modelUrl {
		get { return m_modelUrl;}
		set { m_modelUrl = value;}
	}

	public int itemPoolType {
		get { return m_itemPoolType;}
		set { m_itemPoolType = value;}
	}

	public GameModelPool modelPool {
		set { m_modelPool = value;}
	}

	public bool freeInPool {
		get { return m_freeInPool;}
		set { m_freeInPool = value;}
	}
}
