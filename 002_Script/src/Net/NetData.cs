/*
 * Sizes and holders for socket data: each Buffer preallocates 512 KiB with len counting the valid
 * bytes, and a Message pairs a type number with its payload.
 */
using System;
using ProtoBuf;

namespace Net
{
	// 网络相关定义.
	class Definition
	{
		public const int BUFFER_SIZE = 512 * 1024;	 	// 缓冲区大小.
		public const int UDP_SIZE = 512;				// UDP一次读取数据大小.
	}

	// socket字节缓冲区.
	class Buffer
	{
		public byte[] bt;		// 缓冲区.
		public int len;			// 缓冲区数据长度.

		public Buffer()
		{
			bt = new byte[Definition.BUFFER_SIZE];
			len = 0;
		}
	}

	// 网络消息.
	class Message
	{
        public int msgType;     // 消息类型 //proto only
        public byte[] msg;   // 消息数据
	}
}
