/*
 * Event arguments for the service host's notifications: the loaded configuration, services and
 * channels opened or closed, and log messages. Each class only keeps the values given to its
 * constructor in getter-only properties, so a handler can read them but not replace them.
 */
using System;
using System.Collections.Generic;
using Lanlavik.Diagnostics;
using Lanlavik.ServiceModel.Activation.Configuration;

namespace Lanlavik.ServiceModel.Activation
{
    public class LoadedConfigurationEventArgs : EventArgs
    {
        public LoadedConfigurationEventArgs(Dictionary<string, ServiceParameter> serviceParameterCollection)
        {
            // The dictionary is stored as given, not copied, so later changes to it by the raiser
            // or by a handler show through this property.
            ServiceParameterCollection = serviceParameterCollection;
        }

        public Dictionary<string, ServiceParameter> ServiceParameterCollection { get; }
    }

    public class OpenedServiceEventArgs : EventArgs
    {
        public OpenedServiceEventArgs(ServiceParameter serviceParameter)
        {
            ServiceParameter = serviceParameter;
        }

        public ServiceParameter ServiceParameter { get; }
    }

    public class ClosedServiceEventArgs : EventArgs
    {
        public ClosedServiceEventArgs(ServiceParameter serviceParameter)
        {
            ServiceParameter = serviceParameter;
        }

        public ServiceParameter ServiceParameter { get; }
    }

    public class OpenedChannelEventArgs : EventArgs
    {
        public OpenedChannelEventArgs(ServiceEndPoint serviceEndPoint, int referenceCount)
        {
            ServiceEndPoint = serviceEndPoint;
            // The count is the value given by the raiser; nothing here checks or updates it.
            ReferenceCount = referenceCount;
        }

        public ServiceEndPoint ServiceEndPoint { get; }

        public int ReferenceCount { get; }
    }

    public class ClosedChannelEventArgs : EventArgs
    {
        public ClosedChannelEventArgs(ServiceEndPoint serviceEndPoint, int referenceCount)
        {
            ServiceEndPoint = serviceEndPoint;
            ReferenceCount = referenceCount;
        }

        public ServiceEndPoint ServiceEndPoint { get; }

        public int ReferenceCount { get; }
    }

    public class LogEventArgs : EventArgs
    {
        public LogEventArgs(string messageLog, DateTime date, TraceLevel traceLevel)
        {
            MessageLog = messageLog;
            // The date comes from the caller rather than being taken at construction, so it can be
            // the time the message was logged.
            Date = date;
            TraceLevel = traceLevel;
        }

        public string MessageLog { get; }

        public DateTime Date { get; }

        public TraceLevel TraceLevel { get; }
    }
}
