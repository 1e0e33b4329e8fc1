// Stand-in for the Unity engine: UnityWebRequestMultimedia.GetAudioClip for file:// URIs. The file is read and
// decoded when the request is sent: WAV (PCM or float) by own code, MP3 through NLayer, Ogg Vorbis through
// NVorbis. A missing or undecodable file gives a failed result with an error text and no clip.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Unity's enum also has ProtocolError, which this stub leaves out.
        /// </summary>
        public enum Result { InProgress, Success, ConnectionError, DataProcessingError }

        readonly AudioType audioType;

        public string url { get; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; }

        internal UnityWebRequest(string url, AudioType audioType)
        {
            this.url = url;
            this.audioType = audioType;
            downloadHandler = new DownloadHandlerAudioClip();
        }

        /// <summary>
        /// Everything happens during this call, and the returned operation is already done. Unity
        /// downloads in the background and finishes on a later frame.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Any other URL is read as a local file path here, where Unity would fetch it over the
            // network.
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring("file://".Length) : url;
            if (!File.Exists(path))
            {
                result = Result.ConnectionError;
                error = "Cannot connect to destination host: " + url;
            }
            else
            {
                try
                {
                    ((DownloadHandlerAudioClip)downloadHandler).audioClip = AudioFileDecoder.Decode(path, audioType);
                    result = Result.Success;
                }
                catch (Exception e)
                {
                    result = Result.DataProcessingError;
                    error = "Unable to decode " + Path.GetFileName(path) + ": " + e.Message;
                }
            }
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        public void Dispose() { }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler { }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        public AudioClip audioClip { get; internal set; }

        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, audioType);
    }

    static class AudioFileDecoder
    {
        internal static AudioClip Decode(string path, AudioType type)
        {
            if (type == AudioType.UNKNOWN)
            {
                string ext = Path.GetExtension(path).ToLowerInvariant();
                type = ext == ".wav" ? AudioType.WAV : ext == ".mp3" ? AudioType.MPEG : ext == ".ogg" ? AudioType.OGGVORBIS : AudioType.UNKNOWN;
            }
            switch (type)
            {
                case AudioType.WAV: return DecodeWav(path);
                case AudioType.MPEG:
                    using (var mp3 = new NLayer.MpegFile(path))
                        return ReadAll(path, mp3.Channels, mp3.SampleRate, mp3.ReadSamples);
                case AudioType.OGGVORBIS:
                    using (var ogg = new NVorbis.VorbisReader(path))
                        return ReadAll(path, ogg.Channels, ogg.SampleRate, ogg.ReadSamples);
                default: throw new NotSupportedException("unknown audio type");
            }
        }

        static AudioClip ReadAll(string path, int channels, int rate, Func<float[], int, int, int> read)
        {
            var samples = new List<float>();
            var block = new float[4096 * channels];
            int n;
            while ((n = read(block, 0, block.Length)) > 0)
                for (int i = 0; i < n; i++) samples.Add(block[i]);
            if (samples.Count == 0) throw new InvalidDataException("no audio frames");
            return MakeClip(path, samples.ToArray(), channels, rate);
        }

        static AudioClip MakeClip(string path, float[] data, int channels, int rate)
        {
            AudioClip clip = AudioClip.Create(Path.GetFileNameWithoutExtension(path), data.Length / channels, channels, rate, false);
            clip.SetData(data, 0);
            return clip;
        }

        /// <summary>RIFF WAVE: PCM of 8, 16, 24 or 32 bits, or 32-bit float, in any number of channels.</summary>
        static AudioClip DecodeWav(string path)
        {
            using (var r = new BinaryReader(File.OpenRead(path)))
            {
                if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "RIFF") throw new InvalidDataException("not a RIFF file");
                r.ReadInt32();
                if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE") throw new InvalidDataException("not a WAVE file");

                int format = 0, channels = 0, rate = 0, bits = 0;
                while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
                {
                    string id = Encoding.ASCII.GetString(r.ReadBytes(4));
                    int size = r.ReadInt32();
                    long next = r.BaseStream.Position + size + (size & 1);
                    if (id == "fmt ")
                    {
                        format = r.ReadUInt16();
                        channels = r.ReadUInt16();
                        rate = r.ReadInt32();
                        r.ReadInt32();
                        r.ReadUInt16();
                        bits = r.ReadUInt16();
                        if (format == 0xFFFE && size >= 40)
                        {
                            r.ReadBytes(8);
                            format = r.ReadUInt16();
                        }
                    }
                    else if (id == "data")
                    {
                        if (channels == 0 || rate == 0) throw new InvalidDataException("data before fmt");
                        if (!(format == 1 && (bits == 8 || bits == 16 || bits == 24 || bits == 32)) && !(format == 3 && bits == 32))
                            throw new InvalidDataException("unsupported WAV format " + format + " with " + bits + " bits");
                        byte[] bytes = r.ReadBytes(size);
                        int bytesPer = bits / 8;
                        var data = new float[bytes.Length / bytesPer / channels * channels];
                        if (data.Length == 0) throw new InvalidDataException("no audio frames");
                        for (int i = 0; i < data.Length; i++)
                        {
                            int o = i * bytesPer;
                            data[i] = format == 3 ? BitConverter.ToSingle(bytes, o)
                                : bits == 8 ? (bytes[o] - 128) / 128f
                                : bits == 16 ? BitConverter.ToInt16(bytes, o) / 32768f
                                : bits == 24 ? ((bytes[o] << 8 | bytes[o + 1] << 16 | bytes[o + 2] << 24) >> 8) / 8388608f
                                : BitConverter.ToInt32(bytes, o) / 2147483648f;
                        }
                        return MakeClip(path, data, channels, rate);
                    }
                    r.BaseStream.Position = next;
                }
                throw new InvalidDataException("no data chunk");
            }
        }
    }
}
