/*
 * One row of an event's handling history: who did what and when, with the comment text chosen from
 * the action state.
 */
using System;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using JetBrains.Annotations;

namespace TelreRex.Client.ViewModels
{
	public class AcceptEventHistoryAction : NotifyObject
	{
		private DateTime	_timeStamp;
		public StateOfAcceptEvent	Action { get; }
		public string Operator { get; }

		public DateTime TimeStamp
		{
			get { return _timeStamp; }
			private set { SetProperty(ref _timeStamp, value); }
		}

		public string Comment { get; set; }

		public AcceptEventHistoryAction( StateOfAcceptEvent	action, 
		                                 string @operator,
		                                 DateTime timeStamp,
		                                 string comment)
		{
			Action = action;
			Operator = @operator;
			TimeStamp = timeStamp;
			// The caller's comment is kept only for Processing. Every other state replaces it with
			// that state's fixed description, so an operator's note on, for example, Released does
			// not appear in the row.
			Comment = StateDescriptionHelper.GetCommentForState(action, comment);
		}
	}
}
