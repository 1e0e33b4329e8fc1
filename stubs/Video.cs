// Stand-in for the Unity engine: VideoPlayer and VideoClip. The player keeps its clip, time and state; no frame
// is decoded or drawn, and time stays where it was set.
namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        public double length { get; }

        public VideoClip(string name, double length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public sealed class VideoPlayer : Behaviour
    {
        [SerializeField] VideoClip clipField;

        public RenderTexture targetTexture;
        public bool isLooping;
        public double time;
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }

        public VideoClip clip
        {
            get => clipField;
            set
            {
                clipField = value;
                isPrepared = false;
            }
        }

        public void Prepare() => isPrepared = clipField;

        public void StepForward() { }

        public void Play()
        {
            isPrepared = clipField;
            isPlaying = isPrepared;
        }

        public void Stop()
        {
            isPlaying = isPrepared = false;
            time = 0;
        }
    }
}
