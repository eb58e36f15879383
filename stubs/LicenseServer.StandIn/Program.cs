// Stand-in for the licence server: start with --urls http://127.0.0.1:PORT --Secret=SHARED_SECRET
await LicenseServer.StandIn.StandInLicenseServer.Build(args).RunAsync();
