using System;
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using GarnoVik.Loading;

[Serializable]
public class HttpClient: BaseGameEntity
{
    public delegate void RequestComplete(string httpStatus, string responseData);
    /// <summary>
    /// Every pending WaitForRequest reads this flag. Once it is true, each of them ends with the
    /// 409 callback and an empty body.
    /// </summary>
    protected bool reqCanceled;

    protected WWW www;
    public HttpClient()
	{


	}
    public virtual WWW GET(string url, Dictionary<string, string> headers, RequestComplete onRequestComplete)
    {
        // A null body makes WWW issue a GET. The headers are sent with it.
        www = new WWW(url, null, headers);										//Generate the request to the server
        StartCoroutine(WaitForRequest(www, onRequestComplete));	//Coroutine to sync the web response
        return www;
    }

    public virtual WWW POST(string url, Dictionary<string, string> post, RequestComplete onRequestComplete)
    {
        WWWForm form = new WWWForm();											// Bodyform post request for args
        // The post dictionary must not be null. An empty one sends an empty form. Only keys are
        // logged, never values.
        foreach (KeyValuePair<string, string> post_arg in post)					// Cycle in hastable
        {
            form.AddField(post_arg.Key, post_arg.Value);							// Add Key value to Bodyform
            Debug.Log("post_arg " + post_arg.Key);
        }
        www = new WWW(url, form);								// Generate the post request to the server
        StartCoroutine(WaitForRequest(www, onRequestComplete));	//Coroutine to sync the web response
        return www;
    }
    public virtual WWW POST(string url, Dictionary<string, string> headers, string dataStr, RequestComplete onRequestComplete)
    {
        // The body is sent as UTF-8 bytes. A null dataStr throws before any request starts.
        byte[] data = Encoding.UTF8.GetBytes(dataStr);
        www = new WWW(url, data, headers);			            // Generate the post request to the server
        StartCoroutine(WaitForRequest(www, onRequestComplete));	//Coroutine to sync the web response
        return www;

    }
    IEnumerator WaitForRequest(WWW www, RequestComplete onRequestComplete)
    {

        // Yielding the WWW suspends until it finishes, so the cancel flag is checked before
        // waiting and again after.
        while (!reqCanceled && !www.isDone){

            yield return www;
        }

        if (reqCanceled){
            www.Dispose();
            www = null;
            System.GC.Collect();
            if(onRequestComplete!=null){
                onRequestComplete("409 - Conflict", string.Empty );
            }
            

        }else{
            if (www.error == null)                                              // There is not errors with the request
            {
                if(onRequestComplete!=null){
                    // On success the STATUS response header must exist, because the dictionary
                    // indexer throws when it is missing.
                    onRequestComplete(www.responseHeaders["STATUS"], www.text);              // Return a callback with the response of the request
                }
            }
            else{
                if(onRequestComplete!=null){
                    // With no response headers at all, a fixed 502 string is reported instead of
                    // reading STATUS.
                    onRequestComplete( www.responseHeaders.Count > 0 ?  www.responseHeaders["STATUS"] : "10.4.5 502 Bad gateway", www.text);              // Return a callback with the response of the request
                    
                }
            }
                
        }
    }

    /// <summary>
    /// Returns 0 before any request, otherwise the 0..1 progress of the latest request.
    /// </summary>
    public float getProgress( ){
        float ret = 0;
        if (www!=null)
        ret = www.progress;
        return ret;
    }
    public void cancel()
    {
    }



}


/// <summary>
/// Runs its coroutines on parent, so they stop if parent is disabled or destroyed. Each call keeps
/// its own local WWW, so concurrent requests don't share state.
/// </summary>
public class HttpClientNonMonoBehaviour
{
    public delegate void RequestComplete(string res);
    MonoBehaviour parent;
    public HttpClientNonMonoBehaviour(MonoBehaviour parent){
        this.parent = parent;
    }
    public virtual WWW GET(string url, RequestComplete onRequestComplete)
    {
        WWW www = new WWW(url);										//Generate the request to the server
        parent.StartCoroutine(WaitForRequest(www,onRequestComplete));	//Coroutine to sync the web response
        return www;
    }

    public virtual WWW POST(string url, Dictionary<string, string> post, RequestComplete onRequestComplete)
    {
        WWWForm form = new WWWForm();											// Bodyform post request for args
        foreach (KeyValuePair<string, string> post_arg in post)					// Cycle in hastable
        {
            form.AddField(post_arg.Key, post_arg.Value);							// Add Key value to Bodyform
        }
        WWW www = new WWW(url, form);								// Generate the post request to the server
        parent.StartCoroutine(WaitForRequest(www,onRequestComplete));	//Coroutine to sync the web response
        return www;
    }

    IEnumerator WaitForRequest(WWW www,RequestComplete onRequestComplete)
    {
        yield return www;

        if (www.error == null)                                              // There is not errors with the request
        {
            if(onRequestComplete!=null){
                onRequestComplete(www.text);              // Return a callback with the response of the request
            }
        }
        else
        {
            if(onRequestComplete!=null){
                // Every error becomes "{}", so JSON callers get an empty object and the error text
                // is lost.
                onRequestComplete("{}");              // Return a callback with the response of the request
            }
        }
    }


}


/// <summary>
/// Holds one request at a time. A new GET or POST replaces both www and the callback. The result
/// arrives through polling or through the coroutine, whichever sees completion first.
/// </summary>
public class HttpClientNonMonoB
{
    public delegate void RequestComplete(string res);
    public event RequestComplete onRequestComplete;
    MonoBehaviour caller;
    WWW www;
    bool completed;
    public HttpClientNonMonoB(MonoBehaviour caller){
        this.caller = caller;
    }
    public virtual WWW GET(string url, RequestComplete onRequestComplete2)
    {
        completed = false;
        www = new WWW(url);										//Generate the request to the server
        // Plain assignment replaces every subscriber instead of adding one. The callback must be
        // non-null, since it is invoked unchecked.
        onRequestComplete = onRequestComplete2;
        caller.StartCoroutine(WaitForRequest());	//Coroutine to sync the web response
        return www;
    }

    public virtual WWW POST(string url, Dictionary<string, string> post, RequestComplete onRequestComplete)
    {
        WWWForm form = new WWWForm();											// Bodyform post request for args
        completed = false;
        foreach (KeyValuePair<string, string> post_arg in post)					// Cycle in hastable
        {
            form.AddField(post_arg.Key, post_arg.Value);							// Add Key value to Bodyform
        }
        www = new WWW(url, form);								// Generate the post request to the server
        this.onRequestComplete = onRequestComplete;
        caller.StartCoroutine(WaitForRequest());	//Coroutine to sync the web response
        return www;
    }
    /// <summary>
    /// Returns -1 when nothing is pending, 1 once completed, otherwise progress. This path fires
    /// the callback even when the request failed.
    /// </summary>
    public float checkAndGetProgress(){
        float prog = -1;

        if(www!=null && !completed){
            prog = www.progress;
            if (www.isDone && www.progress == 1) {
                completed = true;
                string msg = www.text;
                // Cleared before the callback so the coroutine later sees null and does not
                // deliver twice.
                www = null;
                onRequestComplete(msg);
            }
        }
        if (completed) {
            prog = 1;
        }
        return prog;
    }
    IEnumerator WaitForRequest()
    {
        yield return www;
        
        
        // Null here means polling has already delivered the result.
        if (www != null){
            if (www.error == null)                                              // There is not errors with the request
            {
                Debug.Log(" WWW Ok!: " + www.text);
                completed = true;
                onRequestComplete(www.text);              // Return a callback with the response of the request
            }
            else
            {
                // Only logged. completed stays false, so checkAndGetProgress can still deliver the
                // text.
                Debug.Log("WWW Error: " + www.error);
            }
        }

    }

    public bool isComplete(){
        return completed;
    }
}
