using Microsoft.AspNetCore.Mvc;

namespace SampleHost;

/// <summary>A small API of the example host, so that the API documents have something to show.</summary>
[Route("api/sample")]
public class SampleController : Controller
{
    /// <summary>Tells the server's time and whether the day is a weekday.</summary>
    [HttpGet("today")]
    public SampleDay Today() => new() { Time = DateTime.Now, Kind = DateTime.Today.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday ? DayKind.Weekend : DayKind.Weekday };

    /// <summary>Sends the text back; the action has no HTTP method attribute.</summary>
    /// <param name="text">The text to send back.</param>
    [Route("echo")]
    public string Echo(string text) => text;
}

/// <summary>A day as the sample API tells it.</summary>
public class SampleDay
{
    /// <summary>The server's time.</summary>
    public DateTime Time { get; set; }
    /// <summary>Weekday or weekend.</summary>
    public DayKind Kind { get; set; }
}

/// <summary>The kinds of day.</summary>
public enum DayKind { Weekday, Weekend }
