/*
 * Streams an HTTP response from a camera URL and feeds its bytes to a WebCamTextureBuffer in
 * chunks. Connect starts the request asynchronously. When the response arrives, onAsyncResponse
 * opens the stream, starts the first read and reports the connection. Each completed read passes
 * its bytes on and begins the next read, until the stream ends or a read fails. Either case closes
 * the connection and reports it through onConnectionClosed. These callbacks run on thread-pool
 * threads, not the Unity main thread.
 */
using UnityEngine;
using System.Net;
using System.IO;
using System;

public class WebCamConnection
{
    private const int BUFFER_SIZE = 102400;

    private System.Action<WebCamConnection> onConnectionCreated;
    private System.Action<WebCamConnection> onConnectionClosed;

    private HttpWebRequest request;
    private HttpWebResponse response;
    private Stream responseStream;
    private IAsyncResult asyncResult;
    private string path;
    /// <summary>
    /// One buffer is reused for every read. The next read starts only after onDataLoaded returns,
    /// so the data must be consumed or copied by then.
    /// </summary>
    private byte[] buffer = new byte[BUFFER_SIZE];

    private WebCamTextureBuffer texture = new WebCamTextureBuffer();

    private WebCamConnection()
    { 

    }

    public WebCamTextureBuffer Texture
    {
        get { return texture; }
    }

    public string Path
    {
        get { return path; }
    }

    /// <summary>
    /// Returns null when creating or starting the request throws. Otherwise the connection is
    /// returned before any response has arrived.
    /// </summary>
    public static WebCamConnection Connect(string url, System.Action<WebCamConnection> onConnectionCreated, System.Action<WebCamConnection> onConnectionClosed, System.Action<WebCamTextureBuffer.Texture> onTextureReady)
    {
        Debug.Log("Create WebCamera Connection");
        WebCamConnection webCamConn = new WebCamConnection();
        webCamConn.onConnectionCreated = onConnectionCreated;
        webCamConn.onConnectionClosed = onConnectionClosed;
        webCamConn.texture.onTextureReady = onTextureReady;

        try
        {
            Debug.Log("HTTP GET " + url);
            webCamConn.path = url;
            webCamConn.request = WebRequest.Create(url) as HttpWebRequest;
            webCamConn.request.BeginGetResponse(webCamConn.onAsyncResponse, null);
        }
        catch(Exception ex)
        {
            Debug.LogWarning(ex.Message);
            webCamConn.Close();
            webCamConn = null;
        }
        return webCamConn;
    }

    public void Close()
    {
        Debug.Log("Close WebCamera Connection");
        try
        {
            if (onConnectionClosed != null)
            {
                onConnectionClosed(this);
                // Clearing the handler after its first call makes repeated Close calls report the
                // closure only once.
                onConnectionClosed = null;
            }
            onConnectionCreated = null;
            texture.onTextureReady = null;
            // Aborting ends a pending response or read; onAsyncRead ends every read it began.
            request.Abort();
            responseStream.Dispose();
            response.Close();
        }
        catch(Exception ex)
        {
            Debug.LogWarning(ex.Message);
        }
    }

    private void onAsyncResponse(IAsyncResult asyncResult)
    {
        Debug.Log("onAsyncResponse");
        try
        {
            response = request.EndGetResponse(asyncResult) as HttpWebResponse;
            responseStream = response.GetResponseStream();
            // The first read starts before onConnectionCreated runs, so data may already be
            // arriving while listeners handle that event.
            this.asyncResult = responseStream.BeginRead(buffer, 0, BUFFER_SIZE, this.onAsyncRead, null);
            onConnectionCreated(this);
        }
        catch(Exception ex)
        {
            Debug.LogWarning(ex.Message);
        }
    }

    private void onAsyncRead(IAsyncResult asyncResult)
    {
        try
        {
            int length = responseStream.EndRead(asyncResult);
            // A read of zero bytes marks the end of the stream.
            if (length > 0)
            {
                texture.onDataLoaded(buffer, 0, length);
                this.asyncResult = responseStream.BeginRead(buffer, 0, BUFFER_SIZE, this.onAsyncRead, null);
            }
            else
            {
                this.Close();
            }
        }
        catch(Exception ex)
        {
            Debug.LogWarning(ex.Message);
            this.Close();
        }
        
    }
}
