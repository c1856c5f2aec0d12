// Stand-in for the GoogleCast package's models, as the cast pages read them: MediaInformation
// (ContentId, Duration), MediaStatus (Media, PlayerState, CurrentTime), RepeatMode, ReceiverStatus
// and its Volume (Level, IsMuted). Volume sits in GoogleCast.Models, a namespace the pages do not
// import (CastPage has a field named Volume).
namespace GoogleCast.Models
{
    public class Volume
    {
        public float? Level { get; set; }
        public bool? IsMuted { get; set; }
    }
}

namespace GoogleCast.Models.Media
{
    public enum RepeatMode
    {
        RepeatSingle
    }

    public class MediaInformation
    {
        public string ContentId { get; set; }
        public double? Duration { get; set; }
    }

    public class MediaStatus
    {
        public MediaInformation Media { get; set; }
        public string PlayerState { get; set; }
        public double CurrentTime { get; set; }
    }
}

namespace GoogleCast.Models.Receiver
{
    public class ReceiverStatus
    {
        public GoogleCast.Models.Volume Volume { get; set; }
    }
}
