// Stands in for the app's REST server: starts the stub on the address given with --urls
// (http://127.0.0.1:5080 when none is given).
using Caldeno.Api.Stub;

var app = ApiServer.Create(args);
app.Run();
