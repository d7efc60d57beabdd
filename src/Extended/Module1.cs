using System;

namespace Extended
{
    internal static class Module1
    {
        // Añade un elemento al final de la lista
        public static void Agregar<T>(ref T[] lista, T elemento)
        {
            // Each call allocates a new array and copies every element, so the caller's reference
            // changes.
            Array.Resize(ref lista, lista.Length + 1);
            lista[lista.Length - 1] = elemento;
        }

        // Quita el primer elemento de la lista, si lo hay
        public static void QuitarPrimero<T>(ref T[] lista)
        {
            if (lista.Length == 0)
                return;

            // Copies from index 1 onward. An empty array is returned above, unchanged.
            var resto = new T[lista.Length - 1];
            Array.Copy(lista, 1, resto, 0, resto.Length);
            lista = resto;
        }
    }
}
