/*
 * Stand-in for user32.dll's SendMessage under Mono (Linux), built into libuser32.so
 * beside Extended.dll. Not the Windows library: on Windows the real user32.dll is used.
 *
 * ImageBoxEx and MarqueeEx call SendMessage from their worker threads. Mono would
 * answer that DllImport with libMonoSupportW, whose SendMessage delivers nothing.
 * This one hands the message to Mono's own System.Windows.Forms.XplatUI.SendMessage,
 * which runs the WndProc of the window that hWnd names on that window's own thread.
 * The functions below are exported by the Mono runtime that loads this library.
 */
#include <stdint.h>
#include <stddef.h>

extern void *mono_image_loaded(const char *name);
extern void *mono_class_from_name(void *image, const char *name_space, const char *name);
extern void *mono_class_get_method_from_name(void *klass, const char *name, int param_count);
extern void *mono_runtime_invoke(void *method, void *obj, void **params, void **exc);
extern void *mono_object_unbox(void *obj);

static void *enviar, *ventana;

intptr_t SendMessage(intptr_t hWnd, uint32_t msg, int32_t wParam, int32_t lParam)
{
	intptr_t w = wParam, l = lParam;
	int32_t m = (int32_t)msg;
	void *args[4] = { &hWnd, &m, &w, &l };
	void *exc = NULL, *res;

	if (enviar == NULL || ventana == NULL) {
		void *image = mono_image_loaded("System.Windows.Forms");
		void *xplat = image ? mono_class_from_name(image, "System.Windows.Forms", "XplatUI") : NULL;
		void *hwnd = image ? mono_class_from_name(image, "System.Windows.Forms", "Hwnd") : NULL;
		if (xplat == NULL || hwnd == NULL)
			return 0;
		ventana = mono_class_get_method_from_name(hwnd, "ObjectFromHandle", 1);
		enviar = mono_class_get_method_from_name(xplat, "SendMessage", 4);
		if (enviar == NULL || ventana == NULL)
			return 0;
	}
	/* As on Windows, a handle that names no window gets nothing */
	if (mono_runtime_invoke(ventana, NULL, args, &exc) == NULL || exc != NULL)
		return 0;
	res = mono_runtime_invoke(enviar, NULL, args, &exc);
	if (exc != NULL || res == NULL)
		return 0;
	return *(intptr_t *)mono_object_unbox(res);
}
