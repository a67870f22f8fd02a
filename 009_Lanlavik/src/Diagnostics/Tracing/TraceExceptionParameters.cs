namespace Lanlavik.Diagnostics.Tracing
{
    /// <summary>
    /// Parameters of a traced exception: who raised it, on what, and at which level.
    /// </summary>
    public class TraceExceptionParameters : TraceParametersBase
    {
        public TraceExceptionParameters()
            : this(null, null, TraceLevel.Error)
        {
        }

        public TraceExceptionParameters(object sender, object target, TraceLevel traceLevel)
        {
            Sender = sender;
            Target = target;
            TraceLevel = traceLevel;
        }

        public object Sender { get; set; }

        public object Target { get; set; }

        public TraceLevel TraceLevel { get; set; }

        public ExceptionUserImpact UserImpact { get; set; }
    }
}
