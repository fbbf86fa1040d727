// Stand-in for the ad network's backend API: every endpoint the client calls, answering from the
// state in Store. Started on its own (see README) or hosted in process by the tests.
using System.Security.Claims;
using System.Text;
using AdNetworkApi;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.Tokens;

var builder = WebApplication.CreateBuilder(args);
var config = builder.Configuration;
var signingKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(config["TokenSigningKey"]!));

builder.Services.AddSingleton(new Store
{
    Rate = config.GetValue("Rate", 1.5),
    SellRate = config.GetValue("SellRate", 0.7m),
    OwnRate = config.GetValue("OwnRate", 0.3m)
});
builder.Services.AddSingleton(new Tokens(signingKey,
    (config["AdminTelegramIds"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(long.Parse).ToHashSet()));
builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(options =>
{
    options.MapInboundClaims = false;
    options.TokenValidationParameters = new TokenValidationParameters
    {
        ValidateIssuer = false,
        ValidateAudience = false,
        ValidateLifetime = false,
        IssuerSigningKey = signingKey,
        NameClaimType = "name",
        RoleClaimType = "role"
    };
});
builder.Services.AddAuthorization();
builder.Services.AddCors(options => options.AddDefaultPolicy(policy => policy
    .WithOrigins((config["ClientOrigins"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
    .AllowAnyHeader()
    .AllowAnyMethod()));

var app = builder.Build();
app.UseCors();
app.UseStaticFiles();
app.UseAuthentication();
app.UseAuthorization();

app.MapSignIn();
app.MapBotManagement();
app.MapPostManagement();
app.MapWallet();
app.MapAdmin();
app.MapAdApi();

app.Run();

public partial class Program
{
}
