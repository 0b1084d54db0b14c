// Stand-in for Unity.Services.UserReporting (Unity User Reporting): keeps the reports it is sent, with their attachments.
using System;
using System.Collections.Generic;
using Unity.Services.UserReporting.Client;

namespace Unity.Services.UserReporting
{
    public enum MetricsGatheringMode { Legacy }

    public class UserReportingClientConfiguration
    {
        public UserReportingClientConfiguration(int maximumEventCount, int maximumMeasureCount, int framesPerMeasure, int maximumScreenshotCount, MetricsGatheringMode metricsGatheringMode)
        {
            MaximumEventCount = maximumEventCount; MaximumMeasureCount = maximumMeasureCount; FramesPerMeasure = framesPerMeasure;
            MaximumScreenshotCount = maximumScreenshotCount; MetricsGatheringMode = metricsGatheringMode;
        }
        public int MaximumEventCount { get; }
        public int MaximumMeasureCount { get; }
        public int FramesPerMeasure { get; }
        public int MaximumScreenshotCount { get; }
        public MetricsGatheringMode MetricsGatheringMode { get; }
    }

    /// <summary>Attachments added wait for the next new report; a sent report is kept in SentReports (host and tests read it).</summary>
    public class UserReportingService
    {
        public static UserReportingService Instance { get; } = new UserReportingService();
        readonly List<UserReportAttachment> pending = new List<UserReportAttachment>();
        UserReport current;
        public UserReportingClientConfiguration Configuration { get; private set; }
        public List<UserReport> SentReports { get; } = new List<UserReport>();

        public void Configure(UserReportingClientConfiguration configuration, Action onConfigured) { Configuration = configuration; onConfigured?.Invoke(); }
        public void AddAttachmentToReport(string title, string fileName, byte[] data, string mediaType) =>
            pending.Add(new UserReportAttachment { Name = title, FileName = fileName, Data = data, ContentType = mediaType });
        public void CreateNewUserReport() { current = new UserReport(); current.Attachments.AddRange(pending); pending.Clear(); }
        public void SetReportDescription(string description) { if (current != null) current.Description = description; }
        public void SetReportSummary(string summary) { if (current != null) current.Summary = summary; }

        /// <summary>Sends the current report: progress 0 then 1, then success; fails when not configured or with no report.</summary>
        public void SendUserReport(Action<float> progressUpdate, Action<bool, string> result)
        {
            if (Configuration == null || current == null) { result?.Invoke(false, Configuration == null ? "User Reporting is not configured." : "There is no report to send."); return; }
            progressUpdate?.Invoke(0f);
            // Nothing goes over the network: the report is only added to SentReports, and both
            // callbacks run synchronously before this method returns, unlike the real service's
            // upload.
            SentReports.Add(current);
            current = null;
            progressUpdate?.Invoke(1f);
            result?.Invoke(true, "");
        }
    }
}

namespace Unity.Services.UserReporting.Client
{
    public class UserReport
    {
        public string Summary { get; set; }
        public string Description { get; set; }
        public List<UserReportAttachment> Attachments { get; } = new List<UserReportAttachment>();
    }

    public class UserReportAttachment
    {
        public string Name { get; set; }
        public string FileName { get; set; }
        public byte[] Data { get; set; }
        public string ContentType { get; set; }
    }
}
