/*
 * Loads appsettings.json from the program's folder once, when Config is first used; the file must
 * exist, or building fails.
 */
using Microsoft.Extensions.Configuration;
using System;

namespace SYRAREX.Winform
{
    public static class Config
    {
        public static IConfiguration Configuration { get; } = new ConfigurationBuilder()
            .SetBasePath(AppDomain.CurrentDomain.BaseDirectory)
            .AddJsonFile("appsettings.json")
            .Build();
    }
}
