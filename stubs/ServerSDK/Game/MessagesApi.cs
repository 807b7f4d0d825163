// Stand-in for the game's server SDK (ServerSDK.Messages), built with the game because it needs src/ServerSDK's types: the inbox download.
using System.Collections.Generic;
using BestHTTP;

namespace ServerSDK.Messages
{
	/// <summary>
	/// The inbox messages of a reply; the reply's "messages" is a list of objects.
	/// </summary>
	public class GetMessagesResponse : ResponseBase
	{
		public List<Message<MessageDialog>> messages = new List<Message<MessageDialog>>();

		public override void LoadResponse()
		{
			foreach ( Dictionary<string, object> dict in JSONFields.GetObjects( DecodedJSON, "messages" ) )
			{
				Message<MessageDialog> message = new Message<MessageDialog>();
				message.messageId = JSONFields.GetString( dict, "messageId" );
				message.title = JSONFields.GetString( dict, "title" );
				message.description = JSONFields.GetString( dict, "description" );
				message.icon = JSONFields.GetString( dict, "icon" );
				message.action = (MessageAction)JSONFields.GetInt( dict, "action" );
				message.validFrom = JSONFields.GetDate( dict, "validFrom" );
				message.validUntil = JSONFields.GetDate( dict, "validUntil" );

				object dialogEntry;
				Dictionary<string, object> dialogDict = dict.TryGetValue( "dialog", out dialogEntry ) ? dialogEntry as Dictionary<string, object> : null;
				if ( dialogDict != null )
				{
					MessageDialog dialog = new MessageDialog();
					dialog.title = JSONFields.GetString( dialogDict, "title" );
					dialog.description = JSONFields.GetString( dialogDict, "description" );
					dialog.image = JSONFields.GetString( dialogDict, "image" );
					dialog.action = (MessageDialog.DialogAction)JSONFields.GetInt( dialogDict, "action" );
					dialog.autoShow = JSONFields.GetBool( dialogDict, "autoShow" );
					message.dialog = dialog;
				}

				messages.Add( message );
			}
		}
	}

	/// <summary>
	/// Requests of the inbox.
	/// </summary>
	public static class MessagesApi
	{
		public static HTTPRequest GetMessages( ResponseDelegate<GetMessagesResponse> callback )
		{
			return SDK.Request<GetMessagesResponse>( "/messages", HTTPMethods.Post, new RequestData(), callback );
		}
	}
}
