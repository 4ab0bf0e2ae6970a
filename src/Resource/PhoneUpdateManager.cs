/*
 * Base for mobile update managers: OnLoad shows the progress view in the Connecting state, then
 * runs OnStartUpdate, which here simply ends the update. CheckUpdate and DownModuleRes go through
 * protected hooks whose default forms report success at once, passing 1 to onDownEnd. Subclasses
 * replace only the steps they need.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Resource
{
    public class PhoneUpdateManager : UpdateManager
    {
        protected override void OnLoad(UpdateFinishCallback callback)
        {
            m_updateStateMVo.m_updateState = UpdateState.Connecting;

            UpdateProcessView.Init(m_updateStateMVo, ()=> 
            {
                /*开始更新*/
                StartCoroutine(OnStartUpdate(() =>
                {
                    // The null check lets OnLoad be called without a callback.
                    if (callback != null) callback();
                }));
            });
        }
        public override void CheckUpdate(int intLv, System.Action onCall)
        {
            this.OnCheckUpdate(intLv, onCall);
        }

        public override void DownModuleRes(List<UpdateFileInfo> listRes, System.Action<int> onDownEnd)
        {
            this.OnDownModuleRes(listRes, onDownEnd);
        }

        protected virtual IEnumerator OnStartUpdate(UpdateFinishCallback callback)
        {
            yield return new WaitForEndOfFrame();
            /*更新状态实例*/
            this.m_updateStateMVo.m_updateState = UpdateState.End;
            callback();
        }

        protected virtual void OnCheckUpdate(int intLv, System.Action onCall)
        {
            onCall();
        }

        protected virtual void OnDownModuleRes(List<UpdateFileInfo> listRes, System.Action<int> onDownEnd)
        {
            onDownEnd(1);
        }
    }
}
