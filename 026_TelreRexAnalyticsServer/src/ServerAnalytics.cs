/*
 * Exposes an analytics server's feature builders, each built over the server and its HTTP service.
 * Builders for always-present features are made in the constructor. Start creates the optional
 * ones only when the server reports support, and Stop clears them. Each realtime subscription
 * receives the connection lifetime token current at its creation. Stop cancels that token, and
 * Start replaces it.
 */
using Microsoft.Extensions.Logging;
using TelreRex.Client.SDK;
using TelreRex.UICommon;
using System;
using TelreRex.AnalyticsServer.Reports;

namespace TelreRex.AnalyticsServer;

    public sealed class ServerAnalytics : IServerAnalytics
    {
        private readonly AnalyticsServer _analyticsServer;
        private readonly ILoggerFactory _loggerFactory;

        public IReportBuilder ReportsBuilder { get; }
        public IBasicEventsSearch BasicEventsSearch { get; }
        public IFaceRecognition FaceRecognition { get; }
        public ICarRecognition CarRecognition { get; }
        public IWagonRecognition WagonRecognition { get; }
        public ICovidVerification CovidVerification { get; }
        public ICodeRecognition CodeRecognition { get; }
        public IChannelsGroups ChannelsGroups { get; }

        public IParking Parking { get; private set; }
        public IRepeatedPassage RepeatedPassage { get; private set; }
        public IServerConditions ServerConditions { get; private set; }
        public IPersonCheckpoints PersonCheckpointSettings { get; private set; }
        public IMacrosExecutor MacrosExecutor { get; }
        public ICompoundEvents CompoundEvents { get; }

        /// <summary>
        /// Initialized here so CreateSubscription works even before Start is called.
        /// </summary>
        private Lifetime _connectionLifetime = new Lifetime();

        public ServerAnalytics(AnalyticsServer analyticsServer, ILoggerFactory loggerFactory)
        {
            _analyticsServer = analyticsServer ?? throw new ArgumentNullException(nameof(analyticsServer));

            ReportsBuilder = new AnalyticsServerReportsBuilder(analyticsServer, analyticsServer.HttpService);
            BasicEventsSearch = new BasicEventsSearch(analyticsServer, analyticsServer.HttpService);
            FaceRecognition = new RecognitionFaceBuilder(analyticsServer, analyticsServer.HttpService);
            CarRecognition = new RecognitionCarBuilder(analyticsServer, analyticsServer.HttpService);
            WagonRecognition = new RecognitionWagonBuilder(analyticsServer, analyticsServer.HttpService);
            CodeRecognition = new CodeRecognitionBuilder(analyticsServer, analyticsServer.HttpService);
            CovidVerification = new CovidVerificationBuilder(analyticsServer, analyticsServer.HttpService);
            ChannelsGroups = new ChannelGroupsBuilder(analyticsServer, analyticsServer.HttpService);
            MacrosExecutor = new MacrosExecutor(analyticsServer, analyticsServer.HttpService);
            CompoundEvents = new CompoundEventsBuilder(analyticsServer, analyticsServer.HttpService);

            // loggerFactory is stored without a null check and passed on to every subscription.
            _loggerFactory = loggerFactory;
        }

        public IRealtimeAnalyticsSubscription CreateSubscription()
        {
            // The token is captured at creation, so this subscription ends when the next Stop
            // disposes this lifetime.
            return new RealtimeAnalyticsSubscription(this._analyticsServer, _loggerFactory, _connectionLifetime.Token);
        }

        /// <summary>
        /// When a feature is not supported, its property keeps its prior value: null after
        /// construction or after Stop.
        /// </summary>
        internal void Start()
        {
            if (_analyticsServer.ParkingSupported())
            {
                Parking = new ParkingBuilder(_analyticsServer, _analyticsServer.HttpService);
            }
            if (_analyticsServer.RepeatPassageSupported())
            {
                RepeatedPassage = new RepeatedPassageBuilder(_analyticsServer, _analyticsServer.HttpService);
            }
            if (_analyticsServer.IsClassCountingConditionsSupported())
            {
                ServerConditions = new ClassCountingConditionsBuilder(_analyticsServer, _analyticsServer.HttpService);
            }
            if (_analyticsServer.IsPersonCheckpointConditionsSupported())
            {
                PersonCheckpointSettings = new PersonCheckpointSettingsBuilder(_analyticsServer, _analyticsServer.HttpService);
            }

            // A fresh lifetime gives subscriptions created after a restart a token that is not yet
            // cancelled.
            _connectionLifetime = new Lifetime();
        }

        /// <summary>
        /// Only the optional builders are cleared; the ones made in the constructor stay usable.
        /// </summary>
        internal void Stop()
        {
            Parking = null;
            RepeatedPassage = null;
            ServerConditions = null;
            PersonCheckpointSettings = null;
            _connectionLifetime.Dispose();
        }
    }
