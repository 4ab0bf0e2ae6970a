/*
 * Runs HTTP GET and POST requests as coroutines on ResourceManager.Instance, so that object must
 * exist and stay active until the request completes. On an error the callback receives false and
 * null; on success it receives true and the response text. A null callback is allowed.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using Resource;
namespace Soldevio.Core
{
    public class HttpMgr
    {
        public static   void Get(string url, HttpCallback callBack)
        {
          
            ResourceManager.Instance.StartCoroutine(YiledGet(url, callBack));
    
        }

        public static  void Post(string url, string strJson, HttpCallback callBack)
        {
       
            ResourceManager.Instance.StartCoroutine(YieldPost(url, strJson, callBack));
        }




        static IEnumerator YiledGet(string url, HttpCallback callBack)
        {
            WWW w = new WWW(url);
            yield return w;
            if (w.error != null)
            {
                Debug.LogError("post error is" + w.error);
                w.Dispose();
                if (callBack != null)
                {
                    callBack(false,null);
                }
            }
            else
            {
                // The text is read before Dispose, because the WWW object cannot be used
                // afterwards.
                string strBack = w.text;
                w.Dispose();
                if (callBack != null)
                {
                    callBack(true,strBack);
                }
            }
        }


        static IEnumerator YieldPost(string url, string strJson, HttpCallback callBack)
        {
            // The body is sent as UTF-8 bytes; giving WWW a data array makes the request a POST.
            byte[] bytes = UTF8Encoding.UTF8.GetBytes(strJson);

            WWW w = new WWW(url, bytes);

            yield return w;

            if (w.error != null)
            {
                Debug.LogError("post error is" + w.error);
                w.Dispose();
                if (callBack != null)
                {
                    callBack(false,null);
                }
            }
            else
            {
                string strBack = w.text;
                w.Dispose();
                if (callBack != null)
                {
                    callBack(true,strBack);
                }
            }
        }


    }
}
