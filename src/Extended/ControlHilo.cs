using System;

namespace Extended
{
    // Estado que un control comparte con su hilo de trabajo
    internal class ControlHilo
    {
        public volatile bool Funcionando;
        public volatile bool Libre;
        // Ventana a la que el hilo envía sus mensajes
        public volatile IntPtr Hventana;
        public volatile int Porcentaje;
        public volatile int TiempoEspera;
        public volatile int IncPorcentaje;
    }
}
