using CefSharp;
using GameBox.Handler;
using System;

/// <summary>
/// CefSharp per-request handler. Every callback keeps CefSharp's default behaviour except
/// GetResourceResponseFilter, so requests load unchanged unless a filter is attached.
/// </summary>
public class CustomResourceRequestHandler : IResourceRequestHandler
{
  public event Action<string> FacebookLoginComplete;

  private readonly string _url;

  public CustomResourceRequestHandler(string url)
  {
    _url = url;
  }

  public CefReturnValue OnBeforeResourceLoad(
    IWebBrowser chromiumWebBrowser,
    IBrowser browser,
    IFrame frame,
    IRequest request,
    IRequestCallback callback)
  {
    return CefReturnValue.Continue;
  }

  public bool OnProtocolExecution(
    IWebBrowser chromiumWebBrowser,
    IBrowser browser,
    IFrame frame,
    IRequest request)
  {
    return false;
  }

  public void OnResourceLoadComplete(
    IWebBrowser chromiumWebBrowser,
    IBrowser browser,
    IFrame frame,
    IRequest request,
    IResponse response,
    UrlRequestStatus status,
    long receivedContentLength)
  {
  }

  public void OnResourceRedirect(
    IWebBrowser chromiumWebBrowser,
    IBrowser browser,
    IFrame frame,
    IRequest request,
    IResponse response,
    ref string newUrl)
  {
  }

  public bool OnResourceResponse(
    IWebBrowser chromiumWebBrowser,
    IBrowser browser,
    IFrame frame,
    IRequest request,
    IResponse response)
  {
    return false;
  }

  public void Dispose()
  {
  }

  public ICookieAccessFilter GetCookieAccessFilter(
    IWebBrowser chromiumWebBrowser,
    IBrowser browser,
    IFrame frame,
    IRequest request)
  {
    return null;
  }

  public IResourceHandler GetResourceHandler(
    IWebBrowser chromiumWebBrowser,
    IBrowser browser,
    IFrame frame,
    IRequest request)
  {
    return null;
  }

  public IResponseFilter GetResourceResponseFilter(
    IWebBrowser chromiumWebBrowser,
    IBrowser browser,
    IFrame frame,
    IRequest request,
    IResponse response)
  {
    // The checks are substring tests anywhere in the URL. Requests that don't match return null,
    // so their response is not filtered.
    if (request.Url.Contains("https://www.facebook.com") && (request.Url.Contains("/dialog/oauth") || request.Url.Contains("/api/graphql/")))
    {
      CustomResponseFilter customResponseFilter = new CustomResponseFilter(request.Url);
      // This adds the handlers subscribed at this moment. Handlers attached to this class later
      // never reach a filter that already exists, and with no subscribers nothing is added.
      customResponseFilter.FacebookLoginComplete += this.FacebookLoginComplete;
      return customResponseFilter;
    }

    return null;
  }
}
