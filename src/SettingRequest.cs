/*
 * Sends feedback and backup text as mail over SMTP from one shared reporter account. Host, port,
 * SSL and password come from environment variables, with local defaults. Feedback goes to a fixed
 * support inbox and carries the sender's given address, the text and a device report from
 * GetSystemInfo. Backup sends the given content to the given address. Both go through Send, which
 * passes the result to the callback once the asynchronous send finishes.
 */
using System.Net.Mail;
using ValsaNor;
using LitJson;
using ValsaNor.Http;
using UnityEngine;

public class SettingRequest : HttpRequest
{

    /// <summary>
    /// Read on every access; an unset variable falls back to the local machine.
    /// </summary>
    static string SmtpHost => System.Environment.GetEnvironmentVariable("GAME_SMTP_HOST") ?? "127.0.0.1";
    /// <summary>
    /// An unset or non-numeric value falls back to 8025, so "abc" gives 8025 and "587" gives 587.
    /// </summary>
    static int SmtpPort => int.TryParse(System.Environment.GetEnvironmentVariable("GAME_SMTP_PORT"), out int port) ? port : 8025;
    /// <summary>
    /// SSL is on unless the variable is exactly "false"; an unset value or "False" both turn it on.
    /// </summary>
    static bool SmtpSsl => System.Environment.GetEnvironmentVariable("GAME_SMTP_SSL") != "false";
    static string ReporterMailAccount = "reporter@mail.example";
    /// <summary>
    /// A plain static field, so unlike the properties above it is read once at type initialisation
    /// and is null when the variable is unset.
    /// </summary>
    static string ReporterMailPassword = System.Environment.GetEnvironmentVariable("GAME_SMTP_PASSWORD");
    public SettingRequest()
    {
        
    }
    

    public static void Feedback(string mailAddress, string content, CallBackUtil.BoolCallBack callBack)
    {
        MailMessage mail = new MailMessage();
        mail.To.Add(new MailAddress("bugs@garden-support.example"));
        mail.From = new MailAddress(ReporterMailAccount);
        // Three parts joined by newlines: the given reply address, the user's text, then the
        // multi-line device report.
        mail.Body = mailAddress + '\n' + content + '\n' + GetSystemInfo();
        // The subject starts with the save id from the local save so reports can be matched to a
        // player.
        mail.Subject = SaveManager.mySaveData.LoadID() + " MyLovelyGargen Issue";
        Send(mail, callBack);
    }

    /// <summary>
    /// Sends through the shared sender account. SendAsync returns before the mail is delivered;
    /// the callback gets the result once the send has completed.
    /// </summary>
    static void Send(MailMessage mail, CallBackUtil.BoolCallBack callBack)
    {
        // A new client is built for each mail from the current host, port and SSL values.
        SmtpClient smtp = new SmtpClient(SmtpHost, SmtpPort);
        smtp.EnableSsl = SmtpSsl;
        smtp.Credentials = new System.Net.NetworkCredential(ReporterMailAccount, ReporterMailPassword);
        smtp.SendCompleted += (sender, e) =>
        {
            if (callBack != null)
            {
                // true only when the send had no error and was not cancelled; a null callback
                // skips reporting.
                callBack.Invoke(e.Error == null && !e.Cancelled);
            }
        };
        // "Async" is only the user token handed back in the completion args, and the handler above
        // does not read it.
        smtp.SendAsync(mail, "Async");
    }

    /// <summary>
    /// Builds one "name :value" line per Unity SystemInfo property, covering device, graphics,
    /// processor, memory and feature support; it includes the device's unique identifier.
    /// </summary>
    public static string GetSystemInfo()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.AppendLine ("deviceType :"+SystemInfo.deviceType.ToString());
        sb.AppendLine ("deviceName :"+SystemInfo.deviceName);
        sb.AppendLine ("deviceModel :"+SystemInfo.deviceModel);
        sb.AppendLine ("deviceUniqueIdentifier :"+SystemInfo.deviceUniqueIdentifier);
        sb.AppendLine ("graphicsDeviceID :"+SystemInfo.graphicsDeviceID.ToString());
        sb.AppendLine ("graphicsDeviceType :"+ SystemInfo.graphicsDeviceType.ToString());
        sb.AppendLine ("graphicsDeviceName :"+SystemInfo.graphicsDeviceName);
        sb.AppendLine ("graphicsShaderLevel :"+SystemInfo.graphicsShaderLevel.ToString());
        sb.AppendLine ("graphicsMemorySize :"+SystemInfo.graphicsMemorySize.ToString());
        sb.AppendLine ("graphicsDeviceVersion :"+SystemInfo.graphicsDeviceVersion);
        sb.AppendLine ("graphicsMultiThreaded :"+SystemInfo.graphicsMultiThreaded.ToString());
        sb.AppendLine ("graphicsDeviceVendor :"+SystemInfo.graphicsDeviceVendor);
        sb.AppendLine ("graphicsDeviceVendorID :"+SystemInfo.graphicsDeviceVendorID.ToString());
        sb.AppendLine ("npotSupport :"+SystemInfo.npotSupport.ToString());
        sb.AppendLine ("maxTextureSize :"+SystemInfo.maxTextureSize.ToString());
        sb.AppendLine ("operatingSystem :"+SystemInfo.operatingSystem);
        sb.AppendLine ("operatingSystemFamily :"+SystemInfo.operatingSystemFamily.ToString());
        sb.AppendLine ("processorType :"+SystemInfo.processorType);
        sb.AppendLine ("processorCount :"+SystemInfo.processorCount.ToString());
        sb.AppendLine ("processorFrequency :"+SystemInfo.processorFrequency.ToString());
        sb.AppendLine ("copyTextureSupport :"+SystemInfo.copyTextureSupport.ToString());
        sb.AppendLine ("graphicsMultiThreaded :"+SystemInfo.graphicsMultiThreaded.ToString());
        sb.AppendLine ("supportedRenderTargetCount :"+SystemInfo.supportedRenderTargetCount.ToString());
        sb.AppendLine ("supports3DTextures :"+SystemInfo.supports3DTextures.ToString());
        sb.AppendLine ("supports2DArrayTextures :"+SystemInfo.supports2DArrayTextures.ToString());
        sb.AppendLine ("supportsAccelerometer :"+SystemInfo.supportsAccelerometer.ToString());
        sb.AppendLine ("supportsAudio :"+SystemInfo.supportsAudio.ToString());
        sb.AppendLine ("supportsComputeShaders :"+SystemInfo.supportsComputeShaders.ToString());
        sb.AppendLine ("supportsCubemapArrayTextures :"+SystemInfo.supportsCubemapArrayTextures.ToString());
        sb.AppendLine ("supportsGyroscope :"+SystemInfo.supportsGyroscope.ToString());
        sb.AppendLine ("supportsImageEffects :"+SystemInfo.supportsImageEffects.ToString());
        sb.AppendLine ("supportsInstancing :"+SystemInfo.supportsInstancing.ToString());
        sb.AppendLine ("supportsLocationService :"+SystemInfo.supportsLocationService.ToString());
        sb.AppendLine ("supportsMotionVectors :"+SystemInfo.supportsMotionVectors.ToString());
        sb.AppendLine ("supportsRawShadowDepthSampling :"+SystemInfo.supportsRawShadowDepthSampling.ToString());
        sb.AppendLine ("supportsRenderToCubemap :"+SystemInfo.supportsRenderToCubemap.ToString());
        sb.AppendLine ("supportsShadows :"+SystemInfo.supportsShadows.ToString());
        sb.AppendLine ("supportsSparseTextures :"+SystemInfo.supportsSparseTextures.ToString());
        sb.AppendLine ("supportsVibration :"+SystemInfo.supportsVibration.ToString());
        sb.AppendLine ("systemMemorySize :"+SystemInfo.systemMemorySize.ToString());
        sb.AppendLine ("usesReversedZBuffer :"+SystemInfo.usesReversedZBuffer.ToString());
        return sb.ToString();
    }

    public static void Backup(string mailAddress, string content, CallBackUtil.BoolCallBack callBack)
    {
        MailMessage mail = new MailMessage();
        // The recipient is whatever the caller passes; MailAddress throws on a malformed address
        // before any send starts.
        mail.To.Add(new MailAddress(mailAddress));
        mail.From = new MailAddress(ReporterMailAccount);
        mail.Body = content;
        mail.Subject = "MyLovelyGargen backup";
        // As in Feedback, the callback gets the result once the send has completed.
        Send(mail, callBack);
    }


}
