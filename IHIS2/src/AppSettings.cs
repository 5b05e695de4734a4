/*
 * Holds process-wide configuration and shared state as public static fields, so every part of the
 * program reads and writes the same values. The only constructor is private, so the class is used
 * only through its type name. The fields cover certificates, service addresses, network timing,
 * last-error details, proxy details, smart card timing and retries, and certificate filtering
 * options. Nothing here guards against concurrent writes.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using msclr.interop;


internal class AppSettings
{
    /// <summary>
    /// No instance can be created from outside the class, so all access goes through the static
    /// fields.
    /// </summary>
    private AppSettings() { }
    /// <summary>
    /// Starts null, like the registered certificates below, so readers must handle the case where
    /// no certificate has been assigned yet.
    /// </summary>
    public static X509Certificate2 x509HPC = null;

    public static X509Certificate2 registeredHPCEntryCert = null;
    public static X509Certificate2 registeredHICEntryCert = null;
    public static X509Certificate2 registeredHPCQualifiedCert = null;

    /// <summary>
    /// These addresses are fixed at type initialization; assigning a new value changes it for every
    /// reader that runs afterwards.
    /// </summary>
    public static string globalServerName = "https://secure.online.example/onl_Web/services/VTService";
    public static string serverNameForVerifySystem = "http://www.online.example/on-line.xml";
    public static string testserverNameForVerifySystem = "http://www.online.example/on-linetest.xml";

    public static string testSystem = "";
    public static string organizationNumber = "";
    /// <summary>
    /// The network settings default to -1 and KeepAlive to false; what -1 means is left to the code
    /// that reads them.
    /// </summary>
    public static int WebRequestTimeout = -1;
    public static int MaxServicePointIdleTime = -1;
    public static bool KeepAlive = false;
    public static int ConnectionLeaseTimeout = -1;
    public static int MaxIdleTime = -1;

    /// <summary>
    /// Being single static fields, these hold only one error at a time for the whole process, so a
    /// later error overwrites an earlier one.
    /// </summary>
    public static string currentErrorCode = "";
    public static string currentErrorFunction = "";
    public static string currentErrorInFunction = "";
    public static int lastAPISystemError = 0;

    public static string xmlError = "";
    public static string xmlElement = "";

    public static string proxyAddress = "";
    public static string proxyUsername = "";
    public static string proxyPassword = "";

    /// <summary>
    /// Kept as a string so the leading zeros survive; parsing it as a number would turn "0001" into
    /// 1.
    /// </summary>
    public static string SchemeVersionNumber = "0001";

    public static int SmartcardInitializationLatency = 500;

    public static int ReaderEnumerationTimeout = 5000;
    public static int SmartcardsEnumerationTimeout = 10000;

    public static int CardInterferenceRetries = 6;
    public static int CardInterferenceWait = 1000;
    /// <summary>
    /// Holds the text "false" rather than a bool, so it has to be checked with a string comparison.
    /// </summary>
    public static string resetAuthenticationCounterOldHIC = "false";

    /// <summary>
    /// readerInitialized stays null until created elsewhere. threadInitialized starts with one free
    /// slot and a maximum of one, so only one holder can be inside at a time.
    /// </summary>
    public static Semaphore readerInitialized = null;
    public static Semaphore threadInitialized = new Semaphore(1, 1);
    public static uint WaitCardStatusChangeTimeout = uint.MaxValue;

    /// <summary>
    /// Evaluated once, when the class is first initialized.
    /// </summary>
    public static String currentDir = AppDomain.CurrentDomain.BaseDirectory;
    public static bool RobotizedSettings = false;

    public static bool enable3DESCompatibilityMode = false;
    public static int ReadCSPFromRegistry = 0;
    public static int PinManagerMode = 1;
    public static int NamedPipeTimeOut = 60;
    public static string RegisterCardCertificateSlots = "";
    public static string RegisterCardCertificateATRBlacklist = "";
    public static string PinManagerPipeName = "pipaPinManager";
    /// <summary>
    /// Holds three reader names separated by semicolons.
    /// </summary>
    public static string ReaderIgnoreList = "Rainbow Technologies iKeyVirtualReader;HP IT Virtual Smart Card Reader;Gemalto USB Key Smart Card Reader";

    // PKCS11 settings
    public static string PKCSLibName = "gclib.dll";
    public static int MaxSCardThreadRetryCount = 0;
    public static int SigningCertificateCheckFlags = 0;
    public static string CertificateIssuerBlacklist = "";
    public static string CertificateIssuerWhitelist = "";
    public static bool AutoselectHPCSigningCert = false;
    public static bool AllowManyHPCForSigning = false;
    public static bool ThreadTerminateOnHPCAbsence = true;

    /// <summary>
    /// Starts null, unlike the other strings here, which start empty, so readers must check for
    /// null as well as empty.
    /// </summary>
    public static string registeredCardCertificates = null;
}
