using System;
using System.Runtime.InteropServices;

internal class Module {
	[DllImport("libc")]
	public static extern unsafe uint fwrite(void* p0, uint p1, uint p2, _iobuf* p3);
	[DllImport("libc")]
	public static extern unsafe void* memcpy(void* p0, void* p1, uint p2);
	[DllImport("libc")]
	public static extern unsafe int fclose(_iobuf* p0);
	[DllImport("libc")]
	public static extern unsafe uint fread(void* p0, uint p1, uint p2, _iobuf* p3);
	[DllImport("libc")]
	public static extern unsafe _iobuf* fopen(sbyte* p0, sbyte* p1);
	[DllImport("kernel32")]
	public static extern unsafe void GetSystemTimeAsFileTime(_FILETIME* p0);
	[DllImport("libcrypto.so.3")]
	public static extern unsafe int MD5_Final(byte* p0, MD5state_st* p1);
	[DllImport("libcrypto.so.3")]
	public static extern unsafe int MD5_Update(MD5state_st* p0, void* p1, uint p2);
	[DllImport("kernel32")]
	public static extern unsafe int GetComputerNameA(sbyte* p0, uint* p1);
	[DllImport("kernel32")]
	public static extern uint GetTickCount();
	[DllImport("kernel32")]
	public static extern unsafe int QueryPerformanceCounter(_LARGE_INTEGER* p0);
	[DllImport("kernel32")]
	public static extern unsafe void GetSystemInfo(_SYSTEM_INFO* p0);
	[DllImport("kernel32")]
	public static extern unsafe void GlobalMemoryStatus(_MEMORYSTATUS* p0);
	[DllImport("libcrypto.so.3")]
	public static extern unsafe int MD5_Init(MD5state_st* p0);
	[DllImport("libc")]
	public static extern unsafe int memcmp(void* p0, void* p1, uint p2);
	[DllImport("libc")]
	public static extern int rand();
	[DllImport("libc")]
	public static extern void srand(uint p0);
	[DllImport("libc")]
	public static extern ushort htons(ushort p0);
	[DllImport("libc")]
	public static extern uint htonl(uint p0);
	[DllImport("libcrypto.so.3")]
	public static extern unsafe int SHA1_Final(byte* p0, SHAstate_st* p1);
	[DllImport("libcrypto.so.3")]
	public static extern unsafe int SHA1_Update(SHAstate_st* p0, void* p1, uint p2);
	[DllImport("libcrypto.so.3")]
	public static extern unsafe int SHA1_Init(SHAstate_st* p0);
	[DllImport("libc")]
	public static extern ushort ntohs(ushort p0);
	[DllImport("libc")]
	public static extern uint ntohl(uint p0);
	public static extern uint _WinMainCRTStartup();
	[STAThread]
	public static unsafe int Main() {
		return WinMain(null, null, null, 0);
	}
	public static unsafe int WinMain(HINSTANCE__* hInstance, HINSTANCE__* hPrevInstance, sbyte* lpCmdLine, int nCmdShow) {
		System.Windows.Forms.Application.Run(new IDGENERATOR.Form1());
		int result = 0;
		return result;
	}
	/// <summary>
	/// Lays the first 16 hash bytes out as a UUID. The first three fields go from big-endian to
	/// host order, the top four bits at offset 6 become v, and byte 8 gets variant bits 10.
	/// Example: 0x1234 with v 5 becomes 0x5234, and byte 8 0xFF becomes 0xBF.
	/// </summary>
	public static unsafe void format_uuid_from_hash(uuid_t* uuid, byte* hash, int v) {
		memcpy(uuid, hash, 16u);
		*(int*)uuid = (int)ntohl((uint)*(int*)uuid);
		*(ushort*)((byte*)uuid + 4) = ntohs(*(ushort*)((byte*)uuid + 4));
		*(ushort*)((byte*)uuid + 6) = ntohs(*(ushort*)((byte*)uuid + 6));
		*(short*)((byte*)uuid + 6) &= 4095;
		*(short*)((byte*)uuid + 6) |= (short)(v << 12);
		*((byte*)uuid + 8) &= 63;
		*((byte*)uuid + 8) |= 128;
	}
	/// <summary>
	/// Returns -1, 0 or 1 from the first differing field in layout order: the 32-bit field and the
	/// two 16-bit fields in host order, then bytes 8 to 15.
	/// </summary>
	public static unsafe int uuid_compare(uuid_t* u1, uuid_t* u2) {
		int result;
		if (*(int*)u1 != *(int*)u2) {
			result = -1;
			// Compared as unsigned, so a value with the top bit set sorts high.
			if ((uint)*(int*)u1 >= (uint)*(int*)u2) {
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
					result = -1;
					return result;
				}
				if (*((byte*)u1 + (10 + i)) > *((byte*)u2 + (10 + i))) {
					result = 1;
					return result;
				}
			}
			result = 0;
		}
		return result;
	}
}
unsafe struct uuid_t { fixed byte data[16]; }
struct _iobuf { }
unsafe struct _FILETIME { fixed byte data[8]; }
unsafe struct _LARGE_INTEGER { fixed byte data[8]; }
unsafe struct MD5state_st { fixed byte data[92]; }
unsafe struct SHAstate_st { fixed byte data[96]; }
unsafe struct _SYSTEM_INFO { fixed byte data[36]; }
unsafe struct _MEMORYSTATUS { fixed byte data[32]; }
struct HINSTANCE__ { }
