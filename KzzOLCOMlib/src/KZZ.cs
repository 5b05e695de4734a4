/*
 * Wraps calls into a native library in methods that each return an XML string. Each native
 * function is called twice: first with size 0 so the native side can report the length it needs,
 * then with a StringBuilder of that capacity, and the text is parsed with XmlDocument before
 * OuterXml is returned. Login stores the handle that Logout, GetKZZ, GetData and SetData pass
 * back, so Login must run before them. VerifySystem needs no handle.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;
using System.Xml;
using System.Text;

namespace KzzOLCOMlib
{
  public class KZZ
  {

    /// <summary>
    /// Zero until Login runs, then whatever the second native Login call returned.
    /// </summary>
    private int m_handle;

    public KZZ() : base()
    {
      this.m_handle = 0;
    }

    public string Login(string server, int port)
    {

      int size;
      StringBuilder sBuilder;

      size = 0;
      // size is passed by ref so the native side can write back a length, which sizes the buffer
      // below.
      this.m_handle = KZZOLlibrary.Login(server, port, null, ref size);

      sBuilder = new StringBuilder(size);
      // Overwrites the handle from the sizing call, so the returned handle comes from this call.
      this.m_handle = KZZOLlibrary.Login(server, port, sBuilder, ref size);


      XmlDocument xd = new XmlDocument();
      xd.LoadXml(sBuilder.ToString());
      return xd.OuterXml;

    }


    public string Logout()
    {
      int ret;
      int size;
      StringBuilder sBuilder = null;

      size = 0;
      ret = KZZOLlibrary.Logout(this.m_handle, sBuilder, ref size);

      sBuilder = new StringBuilder(size);
      ret = KZZOLlibrary.Logout(this.m_handle, sBuilder, ref size);

      XmlDocument xd = new XmlDocument();
      // A return value of 1 yields a fixed OK document. Any other value makes the native text the
      // result, and a parse failure throws XmlException.
      if (ret == 1)
      {
        xd.LoadXml("<ListKzzLib>OK</ListKzzLib>");
      }
      else
      {
        xd.LoadXml(sBuilder.ToString());
      }

      return xd.OuterXml;

    }


    public string GetKZZ()
    {
      int size = 0;
      var buf = new StringBuilder("");
      KZZOLlibrary.GetKZZ(this.m_handle, buf, ref size);
      buf = new StringBuilder(size);
      KZZOLlibrary.GetKZZ(this.m_handle, buf, ref size);

      XmlDocument xd = new XmlDocument();
      xd.LoadXml(buf.ToString());
      return xd.OuterXml;

    }


    public string GetData(string request)
    {
      int size = 0;
      // The request text is sent only in this sizing call. The second call gets a new, empty
      // buffer of the reported capacity.
      var buf = new StringBuilder(request);
      KZZOLlibrary.GetData(this.m_handle, buf, ref size);
      buf = new StringBuilder(size);
      KZZOLlibrary.GetData(this.m_handle, buf, ref size);

      XmlDocument xd = new XmlDocument();
      xd.LoadXml(buf.ToString());
      return xd.OuterXml;

    }


    public string SetData(string data)
    {
      int size = 0;
      var buf = new StringBuilder(data);
      KZZOLlibrary.SetData(this.m_handle, buf, ref size);
      buf = new StringBuilder(size);
      KZZOLlibrary.SetData(this.m_handle, buf, ref size);

      XmlDocument xd = new XmlDocument();
      xd.LoadXml(buf.ToString());
      return xd.OuterXml;

    }

    public string VerifySystem(int verificationType)
    {
      int size = 0;
      StringBuilder buf = null;
      KZZOLlibrary.VerifySystem(verificationType, buf, ref size);
      buf = new StringBuilder(size);
      KZZOLlibrary.VerifySystem(verificationType, buf, ref size);

      XmlDocument xd = new XmlDocument();
      try
      {
        // Wrapping in List lets output with several top-level elements parse. If that fails, the
        // raw text is tried. If that fails too, the document stays empty and OuterXml is an empty
        // string. ProjectData records and clears the Visual Basic error state.
        xd.LoadXml("<List>" + buf.ToString() + "</List>");
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        try
        {
          xd.LoadXml(buf.ToString());
        }
        catch (Exception ex3)
        {
          ProjectData.SetProjectError(ex3);
          ProjectData.ClearProjectError();
        }

        ProjectData.ClearProjectError();
      }

      return xd.OuterXml;

    }

  }

}
