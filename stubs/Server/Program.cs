// Stand-in for the app's web API, which cannot be had: an in-memory minimal API serving the routes
// the library calls, with report files kept in Azurite. See README.md.
Stubs.Server.ServerApp.Create(args).Run();
