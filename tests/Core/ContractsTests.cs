using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Backend.Tests.ServiceModel;
using Lanlavik;
using Lanlavik.Backup;
using Lanlavik.Data.Messaging;
using Lanlavik.Messaging;
using Lanlavik.Progiciel;
using Lanlavik.Progiciel.ParameterStorage;
using Lanlavik.ServiceModel;
using Stubs.Messaging;
using Xunit;

namespace Backend.Tests.Core
{
    /// <summary>
    /// The service model's test provider is process-wide: these tests run alone.
    /// </summary>
    [CollectionDefinition("ServiceProviderTestHook", DisableParallelization = true)]
    public class ServiceProviderTestHookCollection
    {
    }

    /// <summary>
    /// Gives WCF channels to the address for every contract asked, and records the contracts.
    /// </summary>
    internal sealed class ChannelServiceProvider : Lanlavik.ServiceModel.IServiceProvider, IDisposable
    {
        private readonly Uri _address;

        public ChannelServiceProvider(Uri address)
        {
            _address = address;
            // The hook is static, so any test running alongside would resolve through this
            // provider; the collection above keeps these tests alone. Dispose sets the hook back
            // to null rather than to any earlier provider.
            ServiceProviderHelperBase.TestServiceProvider = this;
        }

        /// <summary>
        /// Entries are appended in request order and duplicates are kept. The test compares against
        /// an ordered array, so a proxy that resolves twice or in another order fails it.
        /// </summary>
        public List<Type> Contracts { get; } = new List<Type>();

        public TService GetService<TService>()
        {
            Contracts.Add(typeof(TService));
            // Creating a WCF channel does not contact the address; a connection is made only on
            // the first call. That is why an address with nothing behind it is enough.
            return new ChannelFactory<TService>(MessagingStandIn.CreateBinding(), new EndpointAddress(_address)).CreateChannel();
        }

        public void Dispose()
        {
            ServiceProviderHelperBase.TestServiceProvider = null;
        }
    }

    /// <summary>
    /// Each proxy resolves its contract through ServiceProviderHelper, and each contract makes a channel.
    /// </summary>
    [Collection("ServiceProviderTestHook")]
    public class ContractsTests
    {
        [Fact]
        public void EachProxyResolvesItsContract()
        {
            using (var provider = new ChannelServiceProvider(new Uri("http://localhost:1/Services")))
            {
                // The assertion below expects reading each Instance here to call GetService once,
                // in this array's order. For example, the first Instance read records
                // ISqlManagementService.
                object[] channels =
                {
                    SqlManagementServiceProxy.Instance, BackupBaseServiceProxy.Instance, BackupBaseStreamingServiceProxy.Instance,
                    BackupOneWayServiceBaseProxy.Instance, MaintenanceServiceProxy.Instance, ParametersServiceProxy.Instance,
                    IsafilNet_V2SoapServiceProxy.Instance,
                };

                Assert.All(channels, Assert.NotNull);
                Assert.Equal(
                    new[]
                    {
                        typeof(ISqlManagementService), typeof(IBackupBaseService), typeof(IBackupBaseStreamingService),
                        typeof(IBackupBaseOneWayService), typeof(IMaintenanceService), typeof(IParametersService), typeof(IsafilNet_V2Soap),
                    },
                    provider.Contracts);
            }
        }
    }

    /// <summary>
    /// A message to two recipients with an attachment, sent by BulkMessenger to the messaging stand-in at the
    /// address of ServicesHost's shipped client configuration (deployment group IW_MessagingDeployment); inside a
    /// service, through the shipped global configuration ConfigToolsMessaging.
    /// </summary>
    [Collection("ServicesHost")]
    public class BulkMessengerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the client configuration is selected
        /// before every test of the class.
        /// </summary>
        public BulkMessengerTests(ServicesHostFixture host)
        {
            ServicesHostFixture.UseClientConfiguration();
        }

        private static MailingContext Context(string password) => new MailingContext
        {
            ChannelToUse = MailingChannels.Email,
            UserWebService = "account",
            PwdWebService = password,
            IdGroupDestSuffix = "Harvest",
        };

        [Fact]
        public void SendLeavesTheMailingWithTheStandIn()
        {
            // The three known bytes come back as the mailing document's content. The finally block
            // deletes the file even when an assertion fails.
            string attachment = Path.GetTempFileName();
            File.WriteAllBytes(attachment, new byte[] { 1, 2, 3 });
            try
            {
                using (var standIn = new MessagingStandIn("account", "secret"))
                {
                    standIn.Start(ServicesHostFixture.EndpointAddress<IsafilNet_V2Soap>());
                    Assert.False(BulkMessenger.CanSend(Context("wrong")).IsSuccess);
                    Assert.True(BulkMessenger.CanSend(Context("secret")).IsSuccess);

                    var message = new Message(new Sender { FirstName = "Ann", LastName = "Sender", EMail = "ann@sender.test" })
                    {
                        Title = "Harvest",
                        ContentText = "The harvest starts on Monday.",
                    };
                    message.To.Add(new Receiver { FirstName = "Bob", LastName = "One", EMail = "bob@one.test" });
                    message.To.Add(new Receiver { FirstName = "Cid", LastName = "Two", EMail = "cid@two.test" });
                    message.Attachment.Add(new MessageAttachment { Label = "plan.bin", Path = attachment });

                    var result = BulkMessenger.Send(message, Context("secret"));

                    Assert.True(result.IsSuccess, string.Join(" | ", result.Violations.Select(v => v.Message)));
                    Mailing mailing = Assert.Single(standIn.Mailings);
                    Assert.True(mailing.Launched);
                    Assert.Equal("I", mailing.Channels);
                    Assert.Equal("Grp_Mailing_Mgr_Harvest", mailing.Group.Name);
                    // The recipients keep the order in which they were added to To.
                    Assert.Equal(new[] { "bob@one.test", "cid@two.test" }, mailing.Group.Recipients.Select(r => r.sEmail));
                    Assert.Equal("Harvest", mailing.Subject);
                    Assert.Equal("The harvest starts on Monday.", mailing.Html);
                    Assert.Equal(new byte[] { 1, 2, 3 }, Assert.Single(mailing.Documents).Content);

                    // With a current service context, BulkMessenger takes its in-service path. The
                    // finally block restores null so later tests do not run inside this context.
                    ServiceContextBase.OverrideCurrentServiceContextBase(new ServiceContextBase("http"));
                    try
                    {
                        result = BulkMessenger.Send(message, Context("secret"));
                    }
                    finally
                    {
                        ServiceContextBase.OverrideCurrentServiceContextBase(null);
                    }
                    Assert.True(result.IsSuccess, string.Join(" | ", result.Violations.Select(v => v.Message)));
                    Assert.Equal(2, standIn.Mailings.Count());
                }
            }
            finally
            {
                File.Delete(attachment);
            }
        }
    }
}
