/*
 * Carries DataType payloads between players through the server. A client's Send wraps the payload
 * in a MessageData addressed to a player key; the server rewrites the player field to the sender's
 * connection id plus one and relays it to one connection or to every other ready one. The
 * receiving client passes sender index and payload to the callback. Until a callback is set, the
 * default callback queues arrivals, and SetCallback replays them before registering the server and
 * client handlers for msgId.
 */
namespace Game.Network
{
	using System.IO;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Binary;
	using UnityEngine;
	using UnityEngine.Networking;
	using Utils;

	public sealed class P2PMessage<DataType>: P2PMessageCommon
	{
		System.Action<int, DataType> _cb;
		Queue<KeyValuePair<int, DataType>> _msgQueue	= new Queue<KeyValuePair<int, DataType>>();

		public P2PMessage( bool secureConn, short messageID = -1 ) : base( secureConn, messageID )
		{
			// BinaryFormatter needs a serializable type, so any other DataType is rejected when
			// the message object is built.
			if( !typeof( DataType ).IsSerializable )
				throw new System.NullReferenceException( "Data type (" + typeof( DataType ).FullName + ") of P2PMessage must be serializable." );

			_cb = DefaultCallback;
		}

		public override void Reset()
		{
			_msgQueue.Clear();

			// Drops buffered messages and returns to buffering; the SetCallback call also
			// registers the handlers again.
			SetCallback( DefaultCallback );
		}

		public void SetCallback( System.Action<DataType> onMsgCB )
		{
			SetCallback( ( i, d )=>onMsgCB( d ) );
		}

		public void SetCallback( System.Action<int, DataType> onMsgCB )
		{
			_cb = onMsgCB;

			// Replays buffered messages in arrival order through the new callback.
			while( _msgQueue.Count != 0 )
			{
				var entry = _msgQueue.Dequeue();
				Trigger( entry.Key, entry.Value );
			}

			NetworkServer.RegisterHandler( msgId, OnServerReceive );

			if( Manager.singleton != null )
				Manager.singleton.client.RegisterHandler( msgId, OnClientReceive );
		}
		
		private void Trigger( int index, DataType data )
		{
			if( _cb == null )
			{
				Debug.LogWarning("Callback message not set for P2PMessage.Trigger().");
				return;
			}
			
			// A throwing callback is logged instead of propagating, so the replay loop and the
			// network handler keep running.
			try
			{
				_cb( index, data );
			}
			catch( System.Exception e )
			{
				Debug.LogError( "Exception occured during P2PMessage.Trigger() evaluation: " + e );
			}
		}

		private void DefaultCallback( int i, DataType d )
		{
			_msgQueue.Enqueue( new KeyValuePair<int, DataType>( i, d ) );
		}
	

		/// <summary>
		/// The recipient is a key of Controller.joinedPlayers, and the message always leaves
		/// through Manager.singleton.client, which has to be set by then.
		/// </summary>
		public void Send( int recipient, DataType data )
		{

			// Checks player is in current game; 0 = broadcast
			if( !Controller.joinedPlayers.ContainsKey( recipient ) && recipient != 0 )
				return;
			
			// Construct MessageData object to send
			MessageData m	= new MessageData() { 
				player	= recipient,
				data	= data
			};
			
			// Send message to the server, which relays it to the recipients
			if( secure )
				Manager.singleton.client.Send( msgId, m );
			else
				Manager.singleton.client.SendUnreliable( msgId, m );
		}
		
		public void Broadcast( DataType data )
		{
			Send( 0, data );
		}

		// Invoked server-side upon receipt of MessageData
		void OnServerReceive( NetworkMessage msg )
		{
			// Deserialize MessageData object
			int connID		= msg.conn.connectionId;
			// The relay reuses the channel the message arrived on.
			int channel		= msg.channelId;
			var m			= msg.ReadMessage<MessageData>();

			// recipient = 0 means broadcast
			int recipient	= m.player - 1;
			// Example: a client sending to player 3 is relayed to connection 2, and if the sender
			// is connection 0 the recipient sees player 1, so sender indices start at 1.
			m.player		= connID + 1; // Sender's ID for clients

			// broadcast
			if( recipient == -1 )
			{
				foreach( var conn in NetworkServer.connections )
				{
					if( conn == null || connID == conn.connectionId )
						continue;

					SendServer2Client( m, connID, conn, channel );
				}
			}
			else
			{
				// The recipient value indexes NetworkServer.connections directly.
				SendServer2Client( m, connID, NetworkServer.connections[ recipient ] , channel );
			}
		}

		// Server-side helper function for sending MessageData objects
		void SendServer2Client( MessageData m, int from, NetworkConnection to, int channel )
		{
			if( to == null || !to.isReady )
				return;

			// send the message to the client
			to.SendByChannel( msgId, m, channel );
		}

		// Invoked client-side upon receipt of MessageData
		void OnClientReceive( NetworkMessage msg )
		{
			// Deserialize MessageData object
			var m			= msg.ReadMessage<MessageData>();
		
			// id of player who sent the packet
			int playerIdx	= m.player;

			Trigger( playerIdx, m.data );
		}



		/// <summary>
		/// Wire format: player as a single byte, then the BinaryFormatter bytes with a length
		/// prefix; player values above 255 wrap on the byte cast.
		/// </summary>
		class MessageData : MessageBase
		{
			public int player;
			uint _dataLen;
			public DataType data;

			public MessageData() {}

			public override void Deserialize( NetworkReader reader )
			{
				player		= reader.ReadByte();

				byte[] b	= reader.ReadBytesAndSize();

				using( var mem = new MemoryStream( b ) )
					data	= (DataType) new BinaryFormatter() { Binder = new DataBinder() }.Deserialize( mem );
			}

			public override void Serialize( NetworkWriter writer )
			{
				byte[] d;

				using( var mem = new MemoryStream() ) 
				{
		 			new BinaryFormatter().Serialize( mem, data );
		 			d = mem.ToArray();
				}

				writer.Write( (byte) player );
				writer.WriteBytesFull( d );
			}
		}

		// Lets the network bytes make only DataType and the types of its fields
		class DataBinder : SerializationBinder
		{
			/// <summary>
			/// Accepts the full name of DataType or of any instance field type GetFields returns,
			/// public or not; any other name throws SerializationException, which aborts reading
			/// the message.
			/// </summary>
			public override System.Type BindToType( string assemblyName, string typeName )
			{
				if( typeName == typeof( DataType ).FullName )
					return typeof( DataType );

				foreach( var f in typeof( DataType ).GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic ) )
					if( typeName == f.FieldType.FullName )
						return f.FieldType;

				throw new SerializationException( "Type " + typeName + " is not expected in a P2PMessage." );
			}
		}
	}

}
