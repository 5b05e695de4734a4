/*
 * Tests each KZZ call by comparing its XML reply string exactly, logging in first where a call
 * needs a session. Parallel runs are disabled for the whole assembly because these tests set the
 * process-wide IHIS2_CARD variable.
 */
using System;
using System.IO;
using KzzOLCOMlib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IHIS2.Tests
{
  /// <summary>
  /// KZZ's six calls through the library and the stand-in of IHIS2.dll's native half.
  /// </summary>
  public class KzzTests
  {
    internal static string LoginAndGetHandle(KZZ kzz)
    {
      string reply = kzz.Login(null, -1);
      Assert.Matches("^<Login><Handle>[0-9]+</Handle></Login>$", reply);
      // The handle begins after the 15-character prefix <Login><Handle>. For
      // <Login><Handle>42</Handle></Login>, IndexOf gives 17 and Substring(15, 2) returns 42.
      return reply.Substring(15, reply.IndexOf("</Handle>") - 15);
    }

    [Fact]
    public void LoginKeepsTheHandleForTheOtherCalls()
    {
      var kzz = new KZZ();
      string handle = LoginAndGetHandle(kzz);
      // The request comes back XML-escaped inside Request, with < written as &lt;.
      Assert.Equal("<GetData><Handle>" + handle + "</Handle><Request>&lt;Zahteva /&gt;</Request></GetData>", kzz.GetData("<Zahteva />"));
    }

    [Fact]
    public void LogoutClosesTheSessionOrReturnsTheLibraryReply()
    {
      var kzz = new KZZ();
      LoginAndGetHandle(kzz);
      Assert.Equal("<ListKzzLib>OK</ListKzzLib>", kzz.Logout());
      // A KZZ that never logged in gets the Error form with handle 0.
      Assert.Equal("<Error><Handle>0</Handle><Message>No open session</Message></Error>", new KZZ().Logout());
    }

    [Fact]
    public void GetKZZReadsTheCardInTheReader()
    {
      var kzz = new KZZ();
      string handle = LoginAndGetHandle(kzz);
      string card = Path.GetTempFileName();
      File.WriteAllText(card, "<KZZ><Ime>Žiga</Ime></KZZ>");
      try
      {
        // GetKZZ returns the text of the file that IHIS2_CARD names. With the variable cleared, it
        // reports no card under the live handle.
        Environment.SetEnvironmentVariable("IHIS2_CARD", card);
        Assert.Equal("<KZZ><Ime>Žiga</Ime></KZZ>", kzz.GetKZZ());
        Environment.SetEnvironmentVariable("IHIS2_CARD", null);
        Assert.Equal("<Error><Handle>" + handle + "</Handle><Message>No card in the reader</Message></Error>", kzz.GetKZZ());
      }
      finally
      {
        File.Delete(card);
      }
    }

    [Fact]
    public void SetDataSendsTheDataOfTheSession()
    {
      var kzz = new KZZ();
      Assert.Equal("<Error><Handle>0</Handle><Message>No open session</Message></Error>", kzz.SetData("a & b"));
      string handle = LoginAndGetHandle(kzz);
      Assert.Equal("<SetData><Handle>" + handle + "</Handle><Data>a &amp; b</Data></SetData>", kzz.SetData("a & b"));
    }

    [Fact]
    public void VerifySystemWrapsTheReplyInList()
    {
      // Cleared first so the Card element reads absent, whatever an earlier test left set.
      Environment.SetEnvironmentVariable("IHIS2_CARD", null);
      Assert.Equal("<List><VerificationType>2</VerificationType><Card>absent</Card></List>", new KZZ().VerifySystem(2));
    }
  }
}
