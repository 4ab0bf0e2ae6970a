/*
 * Controls the two-button alert inside the update view. Load must run once first: it hides the
 * panel, finds its label and buttons, wires the click callbacks, and records the buttons' layout
 * positions. SetState then rewrites the text and button layout for StartDownApp or NoFreeSpace.
 * Open and Close only toggle visibility.
 */
using UnityEngine;

namespace Resource
{
	public class UpdateProcessAlertWidget
	{  //弹出信息窗口
		private GameObject m_go;
		private UIButton m_btnLeft;
		private UIButton m_btnRight;
		private UILabel m_txtTips;

		private Vector3 m_vecLeft;
		private Vector3 m_vecRight;

		public UpdateProcessAlertWidget()
		{

		}

		public void Load(GameObject obj , EventDelegate.Callback onLeft, EventDelegate.Callback onRight)
		{
			m_go = obj;
			obj.SetActive(false);
			m_txtTips = NxUICommonTools.GetChild<UILabel>(obj, "Txt");
			m_btnLeft = NxUICommonTools.GetChild<UIButton>(obj, "BtnLeft");
			m_btnRight = NxUICommonTools.GetChild<UIButton>(obj, "BtnRight");

			NxUICommonTools.SetEventDel(m_btnLeft.onClick, onLeft, false);
			NxUICommonTools.SetEventDel(m_btnRight.onClick, onRight, false);

			// The original positions are saved so StartDownApp can restore both buttons after
			// NoFreeSpace has moved the right one.
			m_vecLeft = m_btnLeft.transform.localPosition;
			m_vecRight = m_btnRight.transform.localPosition;
		}

		public void Open()
		{ 
            if (!m_go.activeSelf)
            {
                m_go.SetActive(true);
            }
		}

		public void Close()
		{
            m_go.SetActive(false);
		}

		public void SetState(UpdateState state)
		{
			if (state == UpdateState.StartDownApp)
			{ 
				m_btnLeft.gameObject.SetActive(true);
				m_btnRight.gameObject.SetActive(true);

				m_btnLeft.transform.localPosition = m_vecLeft;
				m_btnRight.transform.localPosition = m_vecRight; 

				m_txtTips.text = "遊戲包有更新，是否進行載入.";
			}
			else if (state == UpdateState.NoFreeSpace)
			{ 
				m_btnLeft.gameObject.SetActive(false);
				m_btnRight.gameObject.SetActive(true);

				// Centres the single remaining button horizontally while keeping its original
				// height.
				m_btnRight.transform.localPosition = new Vector3(0, m_vecRight.y , 0);
				
				m_txtTips.text = "手機可用儲存空間不足，請清理后再運行遊戲.";
			}
		}
	}
	}
