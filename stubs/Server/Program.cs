// Stand-in for the app's web services (see ServerHost).
MobileTime.Server.ServerHost.Build(args).Run();
