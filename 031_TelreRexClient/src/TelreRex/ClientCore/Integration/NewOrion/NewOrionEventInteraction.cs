using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ApplicationException = System.ApplicationException;
using Marker = TelreRex.Client.SDK.Marker;

namespace TelreRex.ClientCore.Integration.NewOrion
{
	using static Client.Localization.Global;
	using Client.SDK;

	using Newtonsoft.Json;


	public class NewOrionEventInteraction
	{
		private static readonly JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings
		{
			NullValueHandling = NullValueHandling.Ignore,
			Formatting = Formatting.None,
		};

		private const string NameForLog = "Новый орион";

		private string Host { get; }
		private int Port { get; }
		private string Login { get; }
		private string Password { get; }
		
		private IAppEventsLog Log { get; }

		private NewOrionEventInteraction(string host, int port, string login, string password, IAppEventsLog log)
		{
			Host = host ?? throw new ArgumentNullException(nameof(host));
			Port = port;
			Login = login ?? throw new ArgumentNullException(nameof(login));
			Password = password ?? throw new ArgumentNullException(nameof(password));
			Log = log ?? throw new ArgumentNullException(nameof(log));
		}

		public static Task<NewOrionEventInteraction> ConnectAsync(string host, int port, string login, string password, IAppEventsLog log, CancellationToken cancellationToken)
		{
			return Task.FromResult(new NewOrionEventInteraction(host, port, login, password, log));
		}


		public async Task RunAsync(IReadOnlyList<Marker> channels, Action<Marker> onCameraShow, CancellationToken token)
		{
			string remoteMethod = $"http://{Host}:{Port}/api/stream/orion-channels";

			try
			{
				string tempT = JsonConvert.SerializeObject(channels.Select(x => x.ToString()));

				using (var httpClient = new HttpClient())
				{
					var request = new HttpRequestMessage(HttpMethod.Post, remoteMethod) {Content = new StringContent(tempT, Encoding.UTF8, "application/json")};
					request.Headers.Connection.Clear();
					request.Headers.Connection.Add(@"keep-alive");
					request.Headers.Authorization = new AuthenticationHeaderValue("Basic", GetEncodedUserCredentials());

					using (var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token)
													.ConfigureAwait(false))
					{
						response.EnsureSuccessStatusCode();

						await using(var stream = await response.Content.ReadAsStreamAsync(token).ConfigureAwait(false))
						{
							using (var reader = new StreamReader(stream))
							{
								while (true)
								{
									token.ThrowIfCancellationRequested();

									var s = await reader.ReadLineAsync(token);

									if (s == null)
									{
										break;
									}
									

									var split = s.Split(':', 2);

									if (split.Length == 2)
									{

										OrionChannelsEvent orionEvent = null;
										try
										{
											orionEvent = JsonConvert.DeserializeObject<OrionChannelsEvent>(split[1], JsonSerializerSettings);
										}
										catch (Exception ex)
										{
											Log.Error(Markers.System,
												string.Format(Language.ExternalSystemDeserializationError,
													NameForLog, ex.Message), ex: ex);
										}
										
										if (orionEvent != null)
										{
											Client.SDK.Marker marker = channels
														.FirstOrDefault(x => x.ToString() == orionEvent.Marker);

											if (marker != null)
											{
												onCameraShow?.Invoke(marker);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (OperationCanceledException)
			{
			}

		}

		private string GetEncodedUserCredentials()
		{
			string userCredentials = Login + ":" + Password;
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(userCredentials));
		}

	}


}
