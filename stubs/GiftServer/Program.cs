// Stand-in for the gift server that the app talks to. It answers by path, on any host name, so that
// with http_proxy pointing here it serves the hosts that the scripts' URLs name:
//   .../blessing/show?password=P  the gift with that password from the gifts file, {"status":"true","data":{...}},
//                                 else {"status":"false"}
//   .../ar/show                   {"data":{"version":N}}, N the version of the bundles (data/version)
//   anything else                 the file of that name from data/ (bundles and the gifts' media), else 404
// Start: dotnet run --project stubs/GiftServer -- --urls http://127.0.0.1:5080 [--gifts FILE]
using System.Text.Json.Nodes;

GiftServer.Build(args).Run();

public static class GiftServer {
	public static WebApplication Build(string[] args) {
		WebApplication app = WebApplication.CreateBuilder(args).Build();
		string data = Path.Combine(AppContext.BaseDirectory, "data");
		string gifts = app.Configuration["gifts"] ?? Path.Combine(data, "gifts.json");
		app.Run(async context => {
			string path = context.Request.Path.Value ?? "";
			if (path.EndsWith("blessing/show")) {
				JsonNode gift = JsonNode.Parse(File.ReadAllText(gifts))[context.Request.Query["password"].ToString()];
				JsonObject answer = gift == null ? new JsonObject { ["status"] = "false" }
					: new JsonObject { ["status"] = "true", ["data"] = gift.DeepClone() };
				await context.Response.WriteAsync(answer.ToJsonString());
			} else if (path.EndsWith("ar/show")) {
				string version = File.ReadAllText(Path.Combine(data, "version")).Trim();
				await context.Response.WriteAsync("{\"data\":{\"version\":" + version + "}}");
			} else if (File.Exists(Path.Combine(data, Path.GetFileName(path)))) {
				await context.Response.SendFileAsync(Path.Combine(data, Path.GetFileName(path)));
			} else {
				context.Response.StatusCode = 404;
			}
		});
		return app;
	}
}
