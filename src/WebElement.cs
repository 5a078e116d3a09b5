/*
 * Shows a local HTML page in a native web view, over a white full-screen backdrop with a back
 * button and a load spinner. loadHTML stores the page name, shows the spinner and hands this
 * element to the PageUpdater whose pageName matches. OnPageUpdated builds a path under
 * persistentDataPath, and initWebView hides the spinner and creates the web view. Closing, by the
 * button or by Escape, runs the close callback, hides the element and destroys the web view. It
 * also clears the field, so a later initWebView can create a new one.
 */
using System.Linq;
using System.IO;
using UnityEngine;

public class WebElement : Element
{

    private WebViewFactory webViewFactory;
    private WebViewObject webViewObject;
    private WMUtils.EmptyDelegate _closeDelegate;
    private string _fileName = string.Empty;
    private LoadSpinner _loadSpinner;
    public WebElement(WMTweener tweener, WMUtils.EmptyDelegate pCloseDelegate, params object[] pParams) : base(pParams)
    {
        // The factory lives on root and is the only source of webViewObject, through initWebView.
        webViewFactory = root.AddComponent<WebViewFactory>();
        _closeDelegate = pCloseDelegate;
        this.addElement<Element>(new Element("asset", "white", "scaleX", 1366f, "scaleY", 786f, "z", 0.2f));
        // The back button sits at 80% of the view size toward negative x and y, and its click
        // event goes to _onEventClose.
        var btn1 = this.addElement<ButtonBase>(new ButtonBase(tweener, "asset", "BackButtonV1", "x", -ConstantsApp.VIEW_W * 0.8f,
            "y", -ConstantsApp.VIEW_H * 0.8f, "z", 0.1f));
        btn1.setButtonScaleBase(0.5f, 0.5f, 1f);
        btn1.setCustomHitSize(btn1.size.x, btn1.size.y);
        btn1.dispatcher.addEventListener("solterexBtnClick", _onEventClose);
        // The spinner is put on the Transition layer and locked there, while the element itself is
        // set to Mechanic at the end.
        _loadSpinner = new LoadSpinner(tweener, "id", "LoadSpinner", "z", -0.1f);
        _loadSpinner.sortingLayerName = "Transition";
        _loadSpinner.lockSortingLayer();
        this.addElement(_loadSpinner);
        sortingLayerName = "Mechanic";
    }
    public override void dispose()
    {
        // The web view is never added as a child element, so it is destroyed here before
        // base.dispose runs.
        if (webViewObject != null)
        {
            webViewObject.Destroy();
        }
        _closeDelegate = null;
        webViewFactory = null;
        webViewObject = null;
        _loadSpinner = null;
        base.dispose();
    }


    public void loadHTML(string page)
    {
        Debug.Log(page);
        _fileName = page;
        _loadSpinner.show();
        Debug.Log("Start Updater: " + _fileName);
        // Takes the first PageUpdater in the scene whose pageName equals the requested page; the
        // spinner stays up until initWebView runs.
        PageUpdater updater = Object.FindObjectsOfType<PageUpdater>().Where(pu => pu.pageName == _fileName).FirstOrDefault();
        updater.UpdatePage(this);
    }

    public void initWebView(string pagePath)
    {
        _loadSpinner.hide();
        // Only one web view is created; if one already exists, this call just hides the spinner
        // and keeps the current page.
        if (webViewFactory != null && webViewObject == null)
        {
            webViewObject = webViewFactory.CreateWebViewObject();
            Camera cam = ViewManager.instance.worldCamera.camera;
            // Every margin is zero except the second, which is 20% of the camera's pixel height,
            // e.g. 216 px for a camera 1080 px tall.
            webViewObject.SetMargins((int)(cam.pixelWidth * 0f), (int)(cam.pixelHeight * 0.2f),
                               (int)(cam.pixelWidth * 0f), (int)(cam.pixelHeight * 0f));
            webViewObject.SetVisibility(true);
            // If the local file is missing, the bundled error page loads instead.
            if (File.Exists(pagePath))
            {
                Debug.Log("Load file");
                webViewObject.LoadURL("file://" + pagePath);
            }
            else
            {
                Debug.Log("Load failed");
                webViewObject.LoadURL("file:///android_asset/error.htm");
            }
        }
    }

    public void closeWebView()
    {
        if (webViewObject != null)
        {
            webViewObject.Destroy();
        }
    }



    public void OnPageUpdated(bool success)
    {
        // The path is persistentDataPath, then "/", then the stored page name.
        initWebView(Application.persistentDataPath + "/" + _fileName);
    }

    private void _onEventClose(WMEvent pEvent)
    {
        if (_closeDelegate != null)
            _closeDelegate();
        RalnoTec driver = RalnoTec.instance;
        driver.sound.playClip("spongebob_wumboware_1_closebutton");
        renderable.visible = false;
        // Nulling the field after Destroy lets a later initWebView pass its null check and build a
        // fresh view.
        if (webViewFactory != null && webViewObject != null)
        {
            webViewObject.Destroy();
            webViewObject = null;
        }
    }
    public bool handleInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        // Input is taken only while the element is visible and has positive scale. Escape in the
        // DOWN phase closes it and returns true to mark the input handled; everything else returns
        // false.
        if (renderable.visible && renderable.scaleX > 0 && renderable.scaleY > 0)
        {
            switch (pInput)
            {
                case INPUT_TYPE.INPUT_ESCAPE:
                    if (pPhase.Equals(INPUT_PHASE.DOWN))
                    {
                        _onEventClose(null);
                        return true;
                    }
                    break;
            }
        }

        return false;
    }
}
