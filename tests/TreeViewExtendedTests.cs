/*
 * Tests for TreeViewExtended covering three behaviours. SetVisibleWithTransition slides controls
 * docked left or top. It hides at once when the control is not docked to a side, or when
 * Transition is None. Node images switch between CloseImageKey and OpenImageKey as nodes expand
 * and collapse. SizeChanged handlers record the smallest width or height reached, which shows the
 * slide shrank the control rather than just hiding it.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace Extended.Tests
{
    public class TreeViewExtendedTests
    {
        [Fact]
        public void Se_desliza_al_ocultarse_y_al_mostrarse()
        {
            var izquierda = new TreeViewExtended { Dock = DockStyle.Left, Width = 120, Transition = TreeViewTransition.Slide };
            var arriba = new TreeViewExtended { Dock = DockStyle.Top, Height = 80, Transition = TreeViewTransition.Slide };
            int menorAncho = 120, menorAlto = 80;
            izquierda.SizeChanged += (s, e) => menorAncho = Math.Min(menorAncho, izquierda.Width);
            arriba.SizeChanged += (s, e) => menorAlto = Math.Min(menorAlto, arriba.Height);
            using (var form = Formulario.Muestra(izquierda, arriba))
            {
                var reloj = Stopwatch.StartNew();
                // Both slides start together with a 300 ms duration.
                izquierda.SetVisibleWithTransition(false, 300);
                arriba.SetVisibleWithTransition(false, 300);
                Assert.True(Formulario.Espera(() => !arriba.Visible, 5000));
                // Hiding the top control must take at least half of the duration.
                Assert.True(reloj.ElapsedMilliseconds >= 150);
                Assert.True(Formulario.Espera(() => !izquierda.Visible, 5000));
                // On the way, both must have shrunk to 10 pixels or less.
                Assert.True(menorAncho <= 10 && menorAlto <= 10);

                menorAncho = 120;
                menorAlto = 80;
                izquierda.SetVisibleWithTransition(true, 300);
                arriba.SetVisibleWithTransition(true, 300);
                Formulario.Bombea(50);
                // 50 ms into showing, both are still below full size, so showing also grows from
                // small.
                Assert.True(izquierda.Width < 120 && arriba.Height < 80);
                Formulario.Bombea(1000);
                Assert.True(izquierda.Visible && arriba.Visible);
                // Once the slide ends, the original 120 and 80 pixels are restored.
                Assert.Equal(120, izquierda.Width);
                Assert.Equal(80, arriba.Height);
                Assert.True(menorAncho <= 10 && menorAlto <= 10);

                izquierda.Transition = TreeViewTransition.None;
                // With None, hiding and showing are done inside the call itself.
                izquierda.SetVisibleWithTransition(false, 300);
                Assert.False(izquierda.Visible);
                izquierda.SetVisibleWithTransition(true, 300);
                Assert.True(izquierda.Visible);
            }
        }

        [Fact]
        public void Sin_acoplar_a_un_lado_se_oculta_de_una_vez()
        {
            var suelto = new TreeViewExtended { Transition = TreeViewTransition.Slide };
            var relleno = new TreeViewExtended { Dock = DockStyle.Right, Width = 120, Transition = TreeViewTransition.Slide };
            using (var form = Formulario.Muestra(suelto, relleno))
            {
                // The control is shown docked to the right and then switched to Fill, which is
                // expected to hide at once, as an undocked control does.
                relleno.Dock = DockStyle.Fill;
                suelto.SetVisibleWithTransition(false, 300);
                // Desde otro hilo, para que un bucle sin fin haga fallar la prueba en vez de pararla
                Assert.True(Task.Run(() => relleno.SetVisibleWithTransition(false, 300)).Wait(2000));
                // Both must end hidden within 2 seconds while messages are handled.
                Assert.True(Formulario.Espera(() => !suelto.Visible && !relleno.Visible, 2000));
            }
        }

        static TreeViewExtended ArbolConImagenes()
        {
            // Index 0 is the closed image and 1 the open one; the two blank 16x16 bitmaps only
            // fill the list.
            var arbol = new TreeViewExtended { ImageList = new ImageList(), CloseImageKey = 0, OpenImageKey = 1 };
            arbol.ImageList.Images.Add(new System.Drawing.Bitmap(16, 16));
            arbol.ImageList.Images.Add(new System.Drawing.Bitmap(16, 16));
            // Each root gets a child so it can be expanded.
            arbol.Nodes.Add("Uno").Nodes.Add("Hijo");
            arbol.Nodes.Add("Dos").Nodes.Add("Hijo");
            return arbol;
        }

        [Fact]
        public void Cambia_la_imagen_del_nodo_al_expandir_y_contraer()
        {
            var arbol = ArbolConImagenes();
            using (var form = Formulario.Muestra(arbol))
            {
                // The second root is expanded before the feature is turned on; FixNodeIcons is
                // expected to return true and give it the open image for both states.
                arbol.Nodes[1].Expand();
                arbol.ExpandCollapseImages = true;
                Assert.True(arbol.FixNodeIcons());
                Assert.Equal(1, arbol.Nodes[1].ImageIndex);
                Assert.Equal(1, arbol.Nodes[1].SelectedImageIndex);
                Assert.Equal(0, arbol.Nodes[0].ImageIndex);

                // With the feature on, expanding and collapsing swap the node's image between 1
                // and 0.
                arbol.Nodes[0].Expand();
                Assert.True(arbol.Nodes[0].IsExpanded);
                Assert.Equal(1, arbol.Nodes[0].ImageIndex);
                arbol.Nodes[0].Collapse();
                Assert.False(arbol.Nodes[0].IsExpanded);
                Assert.Equal(0, arbol.Nodes[0].ImageIndex);

                // Con una sola raíz también
                arbol.Nodes.RemoveAt(1);
                arbol.ExpandCollapseImages = false;
                arbol.Nodes[0].Expand();
                arbol.ExpandCollapseImages = true;
                Assert.True(arbol.FixNodeIcons());
                // With a single root left, FixNodeIcons still applies the open image.
                Assert.Equal(1, arbol.Nodes[0].ImageIndex);
            }
        }

        [Fact]
        public void Sin_lista_de_imagenes_o_con_una_clave_fuera_de_ella_no_expande()
        {
            var arbol = ArbolConImagenes();
            using (var form = Formulario.Muestra(arbol))
            {
                arbol.ExpandCollapseImages = true;
                // Key 2 is past the two-image list, so expanding is expected to be blocked.
                arbol.OpenImageKey = 2;
                arbol.Nodes[0].Expand();
                Assert.False(arbol.Nodes[0].IsExpanded);

                arbol.OpenImageKey = 1;
                // Without an image list, expanding is also blocked.
                arbol.ImageList = null;
                arbol.Nodes[0].Expand();
                Assert.False(arbol.Nodes[0].IsExpanded);

                // A negative key is rejected on assignment with IndexOutOfRangeException.
                Assert.Throws<IndexOutOfRangeException>(() => arbol.CloseImageKey = -1);
            }
        }
    }
}
