/*
 * Update manager for the desktop build that performs no real update. It fixes the update
 * parameters to a debug LAN setup and makes sure an object named Gesture carries StaticInfoShow.
 * It then opens the progress view; once the view is ready, OnStartUpdate reports a finished update
 * and calls back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Resource
{
    public class PcUpdateManager : UpdateManager
    {
        protected override void OnLoad(UpdateFinishCallback callback)
        {
            UpdateParmsData.buildTime = string.Empty;
            UpdateParmsData.isUpdate = false;
            UpdateParmsData.isUseSDK = false;
            UpdateParmsData.networkType = NetworkType.LAN;
            UpdateParmsData.versionType = VersionType.Debug;

            GameObject updateObj = GameObject.Find("Gesture");
            if (updateObj == null)
            {
                updateObj = new GameObject();
                updateObj.name = "Gesture";
            }
            updateObj.AddComponent<StaticInfoShow>();

            UpdateProcessView.Init(m_updateStateMVo, ()=> 
            {
                StartCoroutine(OnStartUpdate(callback));
            });
        }
        protected virtual IEnumerator OnStartUpdate(UpdateFinishCallback callback)
        {
            yield return new WaitForEndOfFrame();
            /*更新状态实例*/
            this.m_updateStateMVo.m_totalUpdateCount = 10;
            // Counts and sizes are set equal so the view shows a full, completed update; state End
            // is set a frame before the callback runs.
            this.m_updateStateMVo.m_currentUpdateCount = 10;
            this.m_updateStateMVo.m_currentUpdateSize = 10;
            this.m_updateStateMVo.m_totalUpdateSize = 10;
            this.m_updateStateMVo.m_updateState = UpdateState.End;
            yield return new WaitForEndOfFrame();
            callback();
        }
        public override void CheckUpdate(int intLv, System.Action onCall)
        {
            base.CheckUpdate(intLv, onCall);
        }
    }
}
