/*
 * Mobile update manager for builds that never download: it only decompresses the bundled
 * resources, marks the update ended and calls back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Resource
{
    public class WithoutUpdateManager : PhoneUpdateManager
    {
        protected override IEnumerator OnStartUpdate(UpdateFinishCallback callback)
        {
            yield return StartCoroutine(this.DeComposeResource());
            m_updateStateMVo.m_updateState = UpdateState.End;
            callback();
        }
    }
}
