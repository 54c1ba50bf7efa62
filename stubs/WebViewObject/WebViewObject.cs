// Stand-in for the web view plugin (no browser is embedded): LoadURL fetches the page over HTTP and hands its body to the Init callback on the main thread, as the sign-in page's script does; nothing is drawn.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    private Action<string> callback;
    private Action<string> onStarted;
    private Action<string> onLoaded;
    private WWW loading;

    public bool Visible { get; private set; }

    /// <summary>callback gets what the page's script hands back (the page's body); onStarted and onLoaded get the URL.</summary>
    public void Init(Action<string> callback, Action<string> onStarted, Action<string> onLoaded, bool transparent)
    {
        this.callback = callback;
        this.onStarted = onStarted;
        this.onLoaded = onLoaded;
    }

    /// <summary>Starts loading through the engine's WWW, so frames see the page as they see other replies; a newer LoadURL replaces a page still loading.</summary>
    public void LoadURL(string url)
    {
        loading = new WWW(url);
    }

    private void Update()
    {
        if (loading == null || !loading.isDone)
            return;
        WWW page = loading;
        loading = null;

        // A page that cannot be reached (no answer at all) never starts, so no callback runs.
        if (!page.responseHeaders.ContainsKey("STATUS"))
        {
            Debug.LogWarning("WebViewObject: cannot load " + page.url + ": " + page.error);
            return;
        }
        onStarted?.Invoke(page.url);
        onLoaded?.Invoke(page.url);
        // Only a page that loaded runs its script, which hands back its text.
        if (page.error == null)
            callback?.Invoke(page.text.Trim());
    }

    public void SetVisibility(bool visible)
    {
        Visible = visible;
    }

    /// <summary>Nothing is drawn, so margins change nothing.</summary>
    public void SetMargins(int left, int top, int right, int bottom)
    {
    }

    /// <summary>No page takes keys: the key (an AndroidKeyCode value) goes nowhere.</summary>
    public void OnKeyDown(int keyCode)
    {
    }
}
