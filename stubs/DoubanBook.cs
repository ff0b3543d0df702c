/*
 * Stand-in for the ISBN client lhstudios.doubanisbn, the client of an online service that can't be
 * had. SearchByIsbnAsync asks the service at the address in the setting
 * ISBN_SERVICE_URL (an environment variable; none by default) with GET {address}/{isbn} and reads
 * its JSON into the fields GARTARIA reads; null when the book is not found (404).
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;

namespace lhstudios.doubanisbn;

public class DoubanBook
{
    private static readonly HttpClient httpClient = new();

    public string? name { get; set; }

    public string? author { get; set; }

    public string? pic { get; set; }

    public string? url { get; set; }

    public string? press { get; set; }

    public string? pages { get; set; }

    public string? year { get; set; }

    public static async Task<DoubanBook?> SearchByIsbnAsync(string isbn)
    {
        var address = Environment.GetEnvironmentVariable("ISBN_SERVICE_URL");
        if (string.IsNullOrWhiteSpace(address))
        {
            throw new InvalidOperationException("未设置ISBN查询服务地址（ISBN_SERVICE_URL）");
        }
        using var response = await httpClient.GetAsync($"{address.TrimEnd('/')}/{Uri.EscapeDataString(isbn)}");
        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return null;
        }
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<DoubanBook>();
    }
}
