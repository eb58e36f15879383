/*
 * Finds face recognition services through the server provider: for one server marker, for a set of
 * markers, or for every server that has one and at least one channel running a face recognition
 * module.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using TelreRex.Client.SDK;
using Catel.Services;

namespace TelreRex.Client.Models
{
	public sealed class FaceRecognitionService : IFaceRecognitionService
	{
		private IServerProvider ServerProvider { get; }

		public FaceRecognitionService(IServerProvider serverProvider)
		{
			ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
		}

		public IFaceRecognition TryGetRecognition(Marker serverMarker)
		{
			if (serverMarker == null) 
				return null;

			return ServerProvider.FindServer(serverMarker)?.Analytics?.FaceRecognition;
		}

		public IEnumerable<IFaceRecognition> GetRecognitions(IEnumerable<Marker> serverMarkers)
		{
			// Evaluated lazily on enumeration, and markers with no server or no recognition are
			// dropped.
			return serverMarkers.Select(TryGetRecognition).Where(x => x != null);
		}

		public IEnumerable<IFaceRecognition> GetActiveRecognizers()
		{
			// Distinct drops repeats of a recognition instance shared by several servers.
			return ServerProvider.Servers.Where(x => x.Analytics?.FaceRecognition != null)
			                     .Where(x => x.Channels.Any(IsFaceRecognitionAnalyzer))
								 .Select(x => x.Analytics?.FaceRecognition)
			                     .Distinct();
		}

		private static bool IsFaceRecognitionAnalyzer(IServerChannel channel)
		{
			return channel is IAnalyzer analyzer && analyzer.Modules.OfType<FaceRecognitionModule>().Any();
		}
	}
}
