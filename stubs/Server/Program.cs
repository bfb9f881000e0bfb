// Stand-in backend entry point: dotnet run --project stubs/Server
await FenbeDor.StubServer.BackendServer.Create().RunAsync();
