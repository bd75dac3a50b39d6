/*
 * Runs the program's Module.Main on an STA thread and uses a one-shot Application.Idle handler to
 * reach its first open form, run a test action on it, then click button2 so Main returns. The
 * tests check the exit code, the label text after clicking button1, and the ordering that
 * Module.uuid_compare gives.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class Tests {
	// Runs the program's entry, hands act the window it opens, then presses Exit.
	static int Run(Action<Form> act) {
		int result = -1;
		Exception error = null;
		// WinForms needs a single-threaded apartment, so Main runs on its own STA thread rather
		// than the test thread.
		var thread = new Thread(() => {
			EventHandler idle = null;
			idle = (s, e) => {
				// Idle fires again and again, so the handler removes itself and the test action
				// runs once.
				Application.Idle -= idle;
				Form form = Application.OpenForms[0];
				try {
					act(form);
				} catch (Exception x) {
					error = x;
				}
				// Pressed even when act throws, so Main still returns and Join does not wait the
				// full 60 seconds.
				Press(form, "button2");
			};
			Application.Idle += idle;
			result = Module.Main();
		});
		thread.SetApartmentState(ApartmentState.STA);
		thread.Start();
		Assert.True(thread.Join(60000));
		// An exception on the UI thread would not fail the test, so it is rethrown here.
		if (error != null)
			throw error;
		return result;
	}

	static void Press(Form form, string button) {
		((Button)form.Controls[button]).PerformClick();
	}

	[Fact]
	public void StartOpensForm1AndExitEndsWithZero() {
		Form shown = null;
		Assert.Equal(0, Run(form => shown = form));
		Assert.IsType<IDGENERATOR.Form1>(shown);
		Assert.True(shown.IsDisposed);
	}

	[Fact]
	public void NewShowsTheUuidsOfTheText() {
		string first = null, second = null;
		Run(form => {
			form.Controls["textBox1"].Text = "www.widgets.com";
			Press(form, "button1");
			first = form.Controls["label1"].Text;
			Press(form, "button1");
			second = form.Controls["label1"].Text;
		});
		Assert.Contains("3d813cbb-47fb-32ba-91df-831e1593ac29", first);
		Assert.Contains("21f7f8de-8051-5b89-8680-0195ef798b6a", first);
		byte[] a = TimeBased(first), b = TimeBased(second);
		// ToByteArray stores time_hi_and_version little-endian, so byte 7 carries the version
		// nibble, which must be 1.
		Assert.Equal(0x10, a[7] & 0xF0);
		Assert.Equal(0x80, a[8] & 0xC0);
		// The first eight bytes read as one little-endian long give the time fields, and the mask
		// drops the version nibble to leave 100 ns ticks counted from 1582-10-15.
		long ticks = BitConverter.ToInt64(a, 0) & 0xFFFFFFFFFFFFFFF;
		var time = new DateTime(1582, 10, 15, 0, 0, 0, DateTimeKind.Utc).AddTicks(ticks);
		Assert.InRange(time, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));
		Assert.NotEqual(a, b);
		// Bytes from 10 onward are shared by both values, while the earlier bytes differ.
		Assert.Equal(a.Skip(10), b.Skip(10));
	}

	static byte[] TimeBased(string label) {
		return Guid.Parse(label.Split('\n')[0].Split(' ')[1]).ToByteArray();
	}

	[Theory]
	[InlineData("80000000-0000-0000-0000-000000000000", "7fffffff-ffff-ffff-ffff-ffffffffffff", 1)]
	[InlineData("00000000-0000-0001-0000-000000000000", "00000000-0000-0000-ffff-ffffffffffff", 1)]
	[InlineData("00000000-0000-0000-0000-000000000001", "00000000-0000-0000-0000-000000000100", -1)]
	[InlineData("6ba7b810-9dad-11d1-80b4-00c04fd430c8", "6ba7b810-9dad-11d1-80b4-00c04fd430c8", 0)]
	public unsafe void UuidCompareFirstDifferingFieldDecides(string x, string y, int expected) {
		Guid a = new Guid(x), b = new Guid(y);
		// The Guid's bytes are read through a uuid_t pointer, and the cases show which field
		// decides the result.
		Assert.Equal(expected, Module.uuid_compare((uuid_t*)&a, (uuid_t*)&b));
	}
}
