using System;
using System.Runtime.Serialization;

namespace Ixvetor.SlimPlatform.Wrapper.Shared.Events
{
    /// <summary>
    /// How an engine operation ended, as its completion callback reports it.
    /// </summary>
    public enum ResultStatus
    {
        None = 0,
        Success,
        Warning,
        Error,
        Cancelled
    }

    /// <summary>
    /// An engine event of the operation <see cref="Id"/>; sent to WCF clients through the callback contract.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ProgressEventArgs))]
    [KnownType(typeof(MessageEventArgs))]
    [KnownType(typeof(ErrorEventArgs))]
    [KnownType(typeof(CompleteEventArgs))]
    public class CommonEventArgs : EventArgs
    {
        public CommonEventArgs(int id)
        {
            Id = id;
        }

        [DataMember] public int Id { get; set; }

        public override string ToString() => $"Id={Id}";
    }

    [DataContract]
    public class ProgressEventArgs : CommonEventArgs
    {
        public ProgressEventArgs(int id, long progress, long progressMax) : base(id)
        {
            Progress = progress;
            ProgressMax = progressMax;
        }

        [DataMember] public long Progress { get; set; }
        [DataMember] public long ProgressMax { get; set; }

        public override string ToString() => $"{base.ToString()}, Progress={Progress}/{ProgressMax}";
    }

    [DataContract]
    public class MessageEventArgs : CommonEventArgs
    {
        public MessageEventArgs(int id, int code, string message) : base(id)
        {
            Code = code;
            Message = message;
        }

        [DataMember] public int Code { get; set; }
        [DataMember] public string Message { get; set; }

        public override string ToString() => $"{base.ToString()}, Code={Code}, Message={Message}";
    }

    [DataContract]
    public class ErrorEventArgs : CommonEventArgs
    {
        public ErrorEventArgs(int id, string message, int code) : base(id)
        {
            Message = message;
            Code = code;
        }

        [DataMember] public string Message { get; set; }
        [DataMember] public int Code { get; set; }

        public override string ToString() => $"{base.ToString()}, Code={Code}, Message={Message}";
    }

    [DataContract]
    public class CompleteEventArgs : CommonEventArgs
    {
        public CompleteEventArgs(int id, ResultStatus status) : base(id)
        {
            Status = status;
        }

        [DataMember] public ResultStatus Status { get; set; }

        public override string ToString() => $"{base.ToString()}, Status={Status}";
    }
}
