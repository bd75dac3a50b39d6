/*
 * Generates time-based version 1 and name-based version 3 and 5 identifiers, using libc for file
 * I/O and byte order, kernel32 for clock and system data, and libcrypto for MD5 and SHA-1.
 * uuid_create keeps a node ID and clock-sequence state in static buffers, loading them once from
 * the relative files nodeid and state. It writes the state back whenever the timestamp passes the
 * next save point. Name-based creation hashes the namespace in network order followed by the name,
 * then format_uuid_from_hash stamps the version and variant bits.
 */
using System;
using System.Runtime.InteropServices;

internal class Module {
	[DllImport("libc")]
	public static extern unsafe uint fwrite(void* ptr, uint size, uint count, _iobuf* stream);
	[DllImport("libc")]
	public static extern unsafe void* memcpy(void* dest, void* src, uint n);
	[DllImport("libc")]
	public static extern unsafe int fclose(_iobuf* stream);
	[DllImport("libc")]
	public static extern unsafe uint fread(void* ptr, uint size, uint count, _iobuf* stream);
	[DllImport("libc")]
	public static extern unsafe _iobuf* fopen(sbyte* path, sbyte* mode);
	[DllImport("kernel32")]
	public static extern unsafe void GetSystemTimeAsFileTime(_FILETIME* time);
	[DllImport("libcrypto.so.3")]
	public static extern unsafe int MD5_Final(byte* md, MD5state_st* c);
	[DllImport("libcrypto.so.3")]
	public static extern unsafe int MD5_Update(MD5state_st* c, void* data, uint len);
	[DllImport("kernel32")]
	public static extern unsafe int GetComputerNameA(sbyte* buffer, uint* size);
	[DllImport("kernel32")]
	public static extern uint GetTickCount();
	[DllImport("kernel32")]
	public static extern unsafe int QueryPerformanceCounter(_LARGE_INTEGER* count);
	[DllImport("kernel32")]
	public static extern unsafe void GetSystemInfo(_SYSTEM_INFO* info);
	[DllImport("kernel32")]
	public static extern unsafe void GlobalMemoryStatus(_MEMORYSTATUS* status);
	[DllImport("libcrypto.so.3")]
	public static extern unsafe int MD5_Init(MD5state_st* c);
	[DllImport("libc")]
	public static extern unsafe int memcmp(void* s1, void* s2, uint n);
	[DllImport("libc")]
	public static extern int rand();
	[DllImport("libc")]
	public static extern void srand(uint seed);
	[DllImport("libc")]
	public static extern ushort htons(ushort hostshort);
	[DllImport("libc")]
	public static extern uint htonl(uint hostlong);
	[DllImport("libcrypto.so.3")]
	public static extern unsafe int SHA1_Final(byte* md, SHAstate_st* c);
	[DllImport("libcrypto.so.3")]
	public static extern unsafe int SHA1_Update(SHAstate_st* c, void* data, uint len);
	[DllImport("libcrypto.so.3")]
	public static extern unsafe int SHA1_Init(SHAstate_st* c);
	[DllImport("libc")]
	public static extern ushort ntohs(ushort netshort);
	[DllImport("libc")]
	public static extern uint ntohl(uint netlong);
	public static extern uint _WinMainCRTStartup();
	[STAThread]
	public static unsafe int Main() {
		return WinMain(null, null, null, 0);
	}
	/// <summary>
	/// All four arguments are unused; this runs the form's message loop until the form closes and
	/// then returns 0.
	/// </summary>
	public static unsafe int WinMain(HINSTANCE__* hInstance, HINSTANCE__* hPrevInstance, sbyte* lpCmdLine, int nCmdShow) {
		System.Windows.Forms.Application.Run(new IDGENERATOR.Form1());
		return 0;
	}
	/// <summary>
	/// Takes the first 16 hash bytes and swaps the first three fields to host order. It keeps the
	/// low 12 bits at offset 6 and puts v in the top 4, so v=5 turns 0xABCD into 0x5BCD. It also
	/// forces byte 8's top two bits to binary 10.
	/// </summary>
	public static unsafe void format_uuid_from_hash(uuid_t* uuid, byte* hash, int v) {
		memcpy(uuid, hash, 16u);
		*(uint*)uuid = ntohl(*(uint*)uuid);
		*(ushort*)((byte*)uuid + 4) = ntohs(*(ushort*)((byte*)uuid + 4));
		*(ushort*)((byte*)uuid + 6) = ntohs(*(ushort*)((byte*)uuid + 6));
		*(short*)((byte*)uuid + 6) &= 4095;
		*(short*)((byte*)uuid + 6) |= (short)(v << 12);
		*((byte*)uuid + 8) &= 63;
		*((byte*)uuid + 8) |= 128;
	}
	/// <summary>
	/// Compares the 32-bit field, then both 16-bit fields as host integers, then bytes 8 and 9,
	/// then the six node bytes left to right. Each branch starts at -1 and flips to 1 when u1 is
	/// larger, since equality was already ruled out.
	/// </summary>
	public static unsafe int uuid_compare(uuid_t* u1, uuid_t* u2) {
		int result;
		if (*(uint*)u1 != *(uint*)u2) {
			result = -1;
			if (*(uint*)u1 >= *(uint*)u2) {
				result = -result;
			}
		} else if (*(ushort*)((byte*)u1 + 4) != *(ushort*)((byte*)u2 + 4)) {
			result = -1;
			if (*(ushort*)((byte*)u1 + 4) >= *(ushort*)((byte*)u2 + 4)) {
				result = -result;
			}
		} else if (*(ushort*)((byte*)u1 + 6) != *(ushort*)((byte*)u2 + 6)) {
			result = -1;
			if (*(ushort*)((byte*)u1 + 6) >= *(ushort*)((byte*)u2 + 6)) {
				result = -result;
			}
		} else if (*((byte*)u1 + 8) != *((byte*)u2 + 8)) {
			result = -1;
			if (*((byte*)u1 + 8) >= *((byte*)u2 + 8)) {
				result = -result;
			}
		} else if (*((byte*)u1 + 9) != *((byte*)u2 + 9)) {
			result = -1;
			if (*((byte*)u1 + 9) >= *((byte*)u2 + 9)) {
				result = -result;
			}
		} else {
			for (int i = 0; i < 6; i++) {
				if (*((byte*)u1 + (10 + i)) < *((byte*)u2 + (10 + i))) {
					return -1;
				}
				if (*((byte*)u1 + (10 + i)) > *((byte*)u2 + (10 + i))) {
					return 1;
				}
			}
			result = 0;
		}
		return result;
	}
	public static uuid_t NameSpace_DNS;
	/// <summary>
	/// ANSI C strings for fopen: the two file names and the binary read and write modes.
	/// </summary>
	static unsafe sbyte* state = (sbyte*)Marshal.StringToHGlobalAnsi("state");
	static unsafe sbyte* nodeid = (sbyte*)Marshal.StringToHGlobalAnsi("nodeid");
	static unsafe sbyte* rb = (sbyte*)Marshal.StringToHGlobalAnsi("rb");
	static unsafe sbyte* wb = (sbyte*)Marshal.StringToHGlobalAnsi("wb");
	// State: clock sequence at 0, timestamp at 8, node at 16.
	static unsafe byte* st = (byte*)Marshal.AllocHGlobal(24);
	/// <summary>
	/// MD5_Final writes a full 16-byte digest here; only the first 6 bytes serve as the node ID.
	/// </summary>
	static unsafe byte* node = (byte*)Marshal.AllocHGlobal(16);
	static bool state_read, node_read, seeded;
	/// <summary>
	/// next_save starts at 0, so the first generated ID always attempts to write the state file.
	/// </summary>
	static ulong time_last, next_save;
	/// <summary>
	/// Counts IDs made within one clock reading and is added to the timestamp, so the third call in
	/// one reading gets now+2.
	/// </summary>
	static ushort uuids_this_tick;
	static unsafe Module() {
		fixed (uuid_t* ns = &NameSpace_DNS) {
			*(Guid*)ns = new Guid("6ba7b810-9dad-11d1-80b4-00c04fd430c8");
		}
	}
	// 100-ns ticks since 1582-10-15.
	static unsafe ulong get_system_time() {
		_FILETIME ft;
		GetSystemTimeAsFileTime(&ft);
		return *(ulong*)&ft + 5748192000000000uL;
	}
	public static unsafe void uuid_create(uuid_t* uuid) {
		ulong now;
		// Busy-waits only when the clock hasn't moved and the counter has reached 1024.
		while ((now = get_system_time()) == time_last && uuids_this_tick >= 1024) {
		}
		uuids_this_tick = (ushort)(now == time_last ? uuids_this_tick + 1 : 0);
		time_last = now;
		ulong timestamp = now + uuids_this_tick;
		_iobuf* fp;
		if (!node_read) {
			fp = fopen(nodeid, rb);
			if (fp != null) {
				fread(node, 6u, 1u, fp);
				fclose(fp);
			} else {
				// Hashes a 112-byte buffer holding memory status at 0, system info at 32, file
				// time at 68, performance counter at 80, tick count at 88, name size at 92 and
				// computer name at 96.
				byte* r = stackalloc byte[112];
				MD5state_st c;
				GlobalMemoryStatus((_MEMORYSTATUS*)r);
				GetSystemInfo((_SYSTEM_INFO*)(r + 32));
				GetSystemTimeAsFileTime((_FILETIME*)(r + 68));
				QueryPerformanceCounter((_LARGE_INTEGER*)(r + 80));
				*(uint*)(r + 88) = GetTickCount();
				*(uint*)(r + 92) = 16u;
				GetComputerNameA((sbyte*)(r + 96), (uint*)(r + 92));
				MD5_Init(&c);
				MD5_Update(&c, r, 112u);
				MD5_Final(node, &c);
				*node |= 1;
				// A failed open is ignored; the next run then generates a new node.
				fp = fopen(nodeid, wb);
				if (fp != null) {
					fwrite(node, 6u, 1u, fp);
					fclose(fp);
				}
			}
			node_read = true;
		}
		if (!state_read) {
			fp = fopen(state, rb);
			if (fp != null) {
				// state_read becomes true only when a full 24-byte record was read.
				state_read = fread(st, 24u, 1u, fp) == 1;
				fclose(fp);
			}
		}
		ushort clockseq = *(ushort*)st;
		// A random clock sequence is used when no state loaded or the saved node differs. rand is
		// seeded once from the clock divided by 1024, with its high and low 32 bits folded
		// together.
		if (!state_read || memcmp(node, st + 16, 6u) != 0) {
			if (!seeded) {
				now /= 1024;
				srand((uint)((now >> 32) ^ now));
				seeded = true;
			}
			clockseq = (ushort)rand();
		} else if (timestamp < *(ulong*)(st + 8)) {
			// The timestamp moved back below the saved one, so a new sequence keeps IDs distinct.
			clockseq++;
		}
		*(ushort*)st = clockseq;
		*(ulong*)(st + 8) = timestamp;
		memcpy(st + 16, node, 6u);
		state_read = true;
		if (timestamp >= next_save) {
			fp = fopen(state, wb);
			if (fp != null) {
				fwrite(st, 24u, 1u, fp);
				fclose(fp);
			}
			// 100000000 ticks of 100 ns is 10 seconds between saves.
			next_save = timestamp + 100000000uL;
		}
		*(uint*)uuid = (uint)timestamp;
		*(ushort*)((byte*)uuid + 4) = (ushort)(timestamp >> 32);
		*(ushort*)((byte*)uuid + 6) = (ushort)(((timestamp >> 48) & 4095) | 4096);
		*((byte*)uuid + 8) = (byte)(((clockseq >> 8) & 63) | 128);
		*((byte*)uuid + 9) = (byte)clockseq;
		// Above this, the timestamp is split low 32 bits, middle 16 and top 12 under version 1.
		// For example, clockseq 0x1234 gives byte 8 0x92 and byte 9 0x34, and the node fills bytes
		// 10 to 15.
		memcpy((byte*)uuid + 10, node, 6u);
	}
	/// <summary>
	/// nsid arrives by value, so the byte swap touches only this copy, never the caller's
	/// namespace.
	/// </summary>
	public static unsafe void uuid_create_md5_from_name(uuid_t* uuid, uuid_t nsid, void* name, int namelen) {
		MD5state_st c;
		byte* hash = stackalloc byte[16];
		to_network_order(&nsid);
		MD5_Init(&c);
		MD5_Update(&c, &nsid, 16u);
		MD5_Update(&c, name, (uint)namelen);
		MD5_Final(hash, &c);
		format_uuid_from_hash(uuid, hash, 3);
	}
	public static unsafe void uuid_create_sha1_from_name(uuid_t* uuid, uuid_t nsid, void* name, int namelen) {
		SHAstate_st c;
		// The 20-byte SHA-1 digest loses its last 4 bytes when format_uuid_from_hash copies 16.
		byte* hash = stackalloc byte[20];
		to_network_order(&nsid);
		SHA1_Init(&c);
		SHA1_Update(&c, &nsid, 16u);
		SHA1_Update(&c, name, (uint)namelen);
		SHA1_Final(hash, &c);
		format_uuid_from_hash(uuid, hash, 5);
	}
	/// <summary>
	/// Only the first three multi-byte fields need swapping; bytes 8 to 15 are single bytes.
	/// </summary>
	static unsafe void to_network_order(uuid_t* u) {
		*(uint*)u = htonl(*(uint*)u);
		*(ushort*)((byte*)u + 4) = htons(*(ushort*)((byte*)u + 4));
		*(ushort*)((byte*)u + 6) = htons(*(ushort*)((byte*)u + 6));
	}
}
unsafe struct uuid_t { fixed byte data[16]; }
struct _iobuf { }
unsafe struct _FILETIME { fixed byte data[8]; }
unsafe struct _LARGE_INTEGER { fixed byte data[8]; }
/// <summary>
/// These fixed-size byte blocks stand in for the native structures, sized so the native calls have
/// room to write.
/// </summary>
unsafe struct MD5state_st { fixed byte data[92]; }
unsafe struct SHAstate_st { fixed byte data[96]; }
unsafe struct _SYSTEM_INFO { fixed byte data[36]; }
unsafe struct _MEMORYSTATUS { fixed byte data[32]; }
struct HINSTANCE__ { }
