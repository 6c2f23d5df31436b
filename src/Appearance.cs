/*
 * Supplies the theme colors and translated interface text shared by the rest of the UI. Colors are
 * looked up by role name: first in a list read from an environment variable, then in built-in
 * tables for the "warm" and "mineral" palettes, with light or dark mode picking the entry. T maps
 * English strings to Spanish or Portuguese by exact match or by known prefix. FieldPalette
 * computes a field's colors once from the current palette, and Edge picks one of them from the
 * field's state. The static Light, Portuguese, Spanish and Palette fields are read on each call
 * without locking, so changing them only affects colors and text fetched afterwards.
 */
using System.Collections.Generic;
using System.Drawing;

namespace RenriMex
{
    /// <summary>
    /// Holds the process-wide theme and language switches and the lookup tables behind them. All
    /// members are static, so every form shares one setting.
    /// </summary>
    internal static class Appearance
    {
        /// <summary>
        /// Mode flag used by C. It is not applied to FieldPalette, which takes its own light
        /// argument. Changing it does not repaint anything; callers must fetch colors again.
        /// </summary>
        internal static bool Light;
        /// <summary>
        /// Portuguese translation switch read by T. It only takes effect when Spanish is false.
        /// </summary>
        internal static bool Portuguese;
        /// <summary>
        /// Spanish translation switch read by T. When both language flags are true, Spanish wins
        /// because T checks it first.
        /// </summary>
        internal static bool Spanish;

        /// <summary>
        /// Resolves a role name to a Color. Overrides come first, then the built-in table for the
        /// given palette and mode. It throws ArgumentException for an unknown role, or for a
        /// palette other than "warm" or "mineral" whose role has no override. The palette and role
        /// comparisons are ordinal and case-sensitive.
        /// </summary>
        internal static Color PaletteColor(string role, bool light, string palette)
        {
            // The variable is read again on every call, so a change to it shows up in the next
            // lookup. When it is unset, the empty string yields a single empty item that the loop
            // skips.
            string generatedColors = System.Environment.GetEnvironmentVariable("RALRONIA_THEME_COLORS") ?? "";
            // The override list has the form "role=#rrggbb;role=#rrggbb". Entries are checked in
            // order and the first valid match for the role wins, so a later duplicate has no
            // effect.
            foreach (string item in generatedColors.Split(';'))
            {
                // An item with no '=' or with more than one '=' gives a part count other than 2
                // and is skipped silently, as is an empty item from a trailing ';'.
                string[] parts = item.Split('=');
                // An override only counts when the role matches exactly and the value is '#'
                // followed by exactly six hex digits. For example "panel=#123456" is accepted,
                // while "panel=123456" or "panel=#12345" falls through to the built-in table. A
                // valid override is used for both light and dark mode and for any palette name.
                if (parts.Length == 2 && parts[0] == role && System.Text.RegularExpressions.Regex.IsMatch(parts[1], "^#[0-9a-fA-F]{6}$"))
                    return ColorTranslator.FromHtml(parts[1]);
            }
            // Any palette name other than the two built in must supply each requested role through
            // the override list. A missing role here throws, rather than falling back to a
            // built-in table.
            if (palette != "warm" && palette != "mineral")
                throw new System.ArgumentException("Missing generated theme role: " + role);
            // Every case returns, so only these roles exist in the built-in tables. Any other role
            // fails in the default branch even for a known palette.
            switch (role)
            {
                // Each case picks the first pair when the palette is "mineral" and the second pair
                // otherwise, which at this point can only be "warm". Within a pair, the first
                // value is used in light mode. For example, "panel" with light true and "warm"
                // gives "#f0dee6".
                case "primary": return ColorTranslator.FromHtml(palette == "mineral" ? (light ? "#577b9b" : "#577b9b") : (light ? "#8a405d" : "#8a405d"));
                case "primary-ink": return ColorTranslator.FromHtml(palette == "mineral" ? (light ? "#345774" : "#bed2e6") : (light ? "#803c59" : "#e7b7cb"));
                case "bg": return ColorTranslator.FromHtml(palette == "mineral" ? (light ? "#f5f1e8" : "#1a1b1f") : (light ? "#f5f1e8" : "#1a1b1f"));
                case "panel": return ColorTranslator.FromHtml(palette == "mineral" ? (light ? "#e9eef3" : "#252e3a") : (light ? "#f0dee6" : "#392531"));
                case "surface": return ColorTranslator.FromHtml(palette == "mineral" ? (light ? "#d4e0e9" : "#344354") : (light ? "#e5c2d1" : "#563341"));
                case "text": return ColorTranslator.FromHtml(palette == "mineral" ? (light ? "#23252b" : "#f5f1e8") : (light ? "#23252b" : "#f5f1e8"));
                case "muted": return ColorTranslator.FromHtml(palette == "mineral" ? (light ? "#40556b" : "#c3cfdb") : (light ? "#67404f" : "#dcc0cc"));
                case "control-line": return ColorTranslator.FromHtml(palette == "mineral" ? (light ? "#667d92" : "#9bafc3") : (light ? "#896772" : "#b197a5"));
                case "orange": return ColorTranslator.FromHtml(palette == "mineral" ? (light ? "#a64d22" : "#e7ad73") : (light ? "#a44a17" : "#f2c15a"));
                case "accent-ink": return ColorTranslator.FromHtml(palette == "mineral" ? (light ? "#f5f1e8" : "#1a1b1f") : (light ? "#f5f1e8" : "#1a1b1f"));
                case "accent-hover": return ColorTranslator.FromHtml(palette == "mineral" ? (light ? "#893c18" : "#f3be8e") : (light ? "#863910" : "#ffca83"));
                case "error": return ColorTranslator.FromHtml(palette == "mineral" ? (light ? "#8e3517" : "#ffc0a0") : (light ? "#8e3517" : "#ffc0a0"));
                case "secondary-panel": return ColorTranslator.FromHtml(palette == "mineral" ? (light ? "#f1e6e2" : "#322b2d") : (light ? "#f0dbd6" : "#3b2928"));
                case "secondary-muted": return ColorTranslator.FromHtml(palette == "mineral" ? (light ? "#654740" : "#ddc8c2") : (light ? "#65443e" : "#dec4c0"));
                case "secondary-surface": return ColorTranslator.FromHtml(palette == "mineral" ? (light ? "#e8d4cd" : "#493a3d") : (light ? "#e0bcb5" : "#5a3a35"));
                case "secondary-line": return ColorTranslator.FromHtml(palette == "mineral" ? (light ? "#9c756b" : "#b29690") : (light ? "#9c6359" : "#c3938b"));
                // Reached for a role unknown to the built-in tables when no override supplied it.
                // A typo in a role name surfaces here as an exception at paint time, not at
                // compile time.
                default: throw new System.ArgumentException("Unknown palette role: " + role);
            }
        }

        /// <summary>
        /// Shorthand for PaletteColor with the current global mode and palette. Results change
        /// whenever Light or Palette changes.
        /// </summary>
        internal static Color C(string role)
        {
            return PaletteColor(role, Light, Palette);
        }

        /// <summary>
        /// Blends two colors channel by channel, with percent as the weight of first. 100 returns
        /// first's RGB and 0 returns second's. Percent should stay within 0..100. Outside that
        /// range a channel can leave 0..255, and Color.FromArgb then throws ArgumentException.
        /// </summary>
        internal static Color Mix(Color first, Color second, int percent)
        {
            // Integer division truncates. For example, R values 200 and 100 at 72 percent give
            // (14400 + 2800) / 100 = 172. Alpha is not blended: the three-argument FromArgb always
            // yields a fully opaque color.
            return Color.FromArgb(
                (first.R * percent + second.R * (100 - percent)) / 100,
                (first.G * percent + second.G * (100 - percent)) / 100,
                (first.B * percent + second.B * (100 - percent)) / 100);
        }

        /// <summary>
        /// Translates an English interface string when a language flag is set. With neither flag
        /// set it returns the input unchanged, including null. With a flag set, a null input throws
        /// from the dictionary lookup.
        /// </summary>
        internal static string T(string value)
        {
            if (!Portuguese && !Spanish) return value;
            // Spanish is checked first, so it takes precedence when both flags are true.
            Dictionary<string, string> table = Spanish ? Es : Pt;
            string translated;
            // An exact, case-sensitive match on the whole string is tried before any prefix match.
            // This keeps a longer key that starts with a shorter key from being split.
            if (table.TryGetValue(value, out translated)) return translated;
            // When there is no exact match, the first key that begins the string is replaced and
            // the rest is translated recursively. For example, in Spanish "Details: Invalid
            // package manifest." becomes "Detalles: " + T("Invalid package manifest."), which is
            // "Detalles: Manifiesto del paquete no válido.". If several keys could match as
            // prefixes, the first one in dictionary enumeration order wins. An untranslatable
            // remainder is returned as is, so a number after a prefix passes through. An empty
            // remainder returns "" because no key is empty.
            foreach (KeyValuePair<string, string> item in table)
                if (value.StartsWith(item.Key, System.StringComparison.Ordinal)) return item.Value + T(value.Substring(item.Key.Length));
            // Unknown strings are shown in English rather than failing, so a key that differs by a
            // space or punctuation mark silently goes untranslated.
            return value;
        }

        /// <summary>
        /// Name of the active palette, read by C and by the FieldPalette constructor. Only "warm"
        /// and "mineral" have built-in colors; any other name relies on overrides for every role it
        /// uses. The field is declared after Es in the source, but static field initializers run in
        /// textual order, and all of them finish before the first member access.
        /// </summary>
        internal static string Palette = "warm";
        /// <summary>
        /// Spanish table keyed by the exact English text passed to T. Keys that end in a space or
        /// an opening parenthesis, such as "Details: ", exist to be matched as prefixes of composed
        /// messages. A duplicate key here would make the initializer's Add throw during type
        /// initialization, leaving the whole class unusable.
        /// </summary>
        private static readonly Dictionary<string, string> Es = new Dictionary<string, string> {
            {"Not installed","No instalado"},
            {"Install the per-version preview first. The old shared connector cannot be removed for just one version.","Instala primero la preview por versión. El connector compartido anterior no permite quitar solo una versión."},
            {"Choose an existing RalroNia installation to manage its connectors.","Elige una instalación existente de RalroNia para gestionar sus connectors."},
            {"Choose your Premiere versions","Elige tus versiones de Premiere"},
            {"Remove selected connectors","Quitar los connectors seleccionados"},
            {"Folder…","Carpeta…"},
            {"Detected","Detectado"},
            {"Not detected","No detectado"},
            {"Not verified","Sin verificar"},
            {"The old shared connector is backed up. Only selected versions replace it.","Se guarda una copia del connector anterior. Se instalan solo las versiones elegidas."},
            {"Choose the Premiere installation folder.","Elige la carpeta de instalación de Premiere."},
            {"The selected folder belongs to a different Premiere version.","La carpeta corresponde a otra versión de Premiere."},
            {"The selected folder does not contain Adobe Premiere Pro.exe.","La carpeta no contiene Adobe Premiere Pro.exe."},
            {"This preview supports Premiere Pro 2022 through 2026 only.","Esta preview admite únicamente Premiere Pro 2022 a 2026."},
            {"The connector can be prepared before Premiere is installed.","Puedes preparar el connector antes de instalar Premiere."},
            {"Select at least one Premiere version.","Selecciona al menos una versión de Premiere."},
            {"Installed","Instalado"},{"Removed","Eliminado"},{"Failed","Falló"},
            {"Some connectors could not be installed","No se pudo completar la operación en todos los connectors"},
            {"Check the result for each version. Open the log for details.","Consulta el resultado de cada versión. Abre el registro para ver los detalles."},
            {"Open installation log","Abrir registro"},
            {"Install selected connectors","Instalar los connectors seleccionados"},
            {"Remove only the selected connectors? RalroNia and your projects will be kept.","¿Quitar solo los connectors seleccionados? Se conservan RalroNia y tus proyectos."},
            {"The connector package does not match the selected Premiere version.","El paquete del connector no corresponde a la versión elegida."},
            {"The connector signature is incomplete.","La firma del connector está incompleta."},
            {"The connector files have changed after signing.","Los archivos del connector cambiaron después de firmarse."},
            {"An unsigned file was added to the connector.","Se añadió un archivo sin firma al connector."},
            {"Browse…","Examinar…"},
            {"Choose the RalroNia installation folder.","Elige la carpeta de instalación de RalroNia."},
            {"Choose an absolute local installation folder.","Elige una ruta completa de carpeta en este equipo."},
            {"Invalid installation folder.","Carpeta de instalación no válida."},
            {"Choose a folder, not a file or drive root.","Elige una carpeta, no un archivo ni la raíz de una unidad."},
            {"The destination drive is unavailable.","La unidad de destino no está disponible."},
            {"The installation folder is not writable. Choose another folder.","No se puede escribir en la carpeta elegida. Elige otra."},
            {"Update in the existing folder, or uninstall RalroNia before changing its location.","Actualiza en la carpeta actual o desinstala RalroNia antes de cambiar su ubicación."},
            {"RalroNia Setup","Instalador de RalroNia"},
            {"Uninstall RalroNia","Desinstalar RalroNia"},
            {"RalroNia Trial Setup","Instalador de prueba de RalroNia"},{"Uninstall RalroNia Trial","Desinstalar prueba de RalroNia"},
            {"Install RalroNia Trial","Instalar prueba de RalroNia"},{"Install RalroNia Test","Instalar RalroNia de prueba"},
            {"RalroNia Premiere 2024 Test Setup","Instalador de prueba de RalroNia para Premiere 2024"},{"Uninstall RalroNia Test","Desinstalar RalroNia de prueba"},
            {"RalroNia Setup is already open.","El instalador de RalroNia ya está abierto."},
            {"Details: ","Detalles: "},
            {"Install RalroNia","Instalar RalroNia"},
            {"Desktop app, local audio engine and Premiere connector.","Aplicación, motor local de audio y conector para Premiere."},
            {"Remove the app and its Premiere connector.","Elimina la aplicación y su conector para Premiere."},
            {"DESKTOP APP","APLICACIÓN"},
            {"PREMIERE CONNECTOR","CONECTOR DE PREMIERE"},
            {"LOCAL AUDIO ENGINE","MOTOR LOCAL DE AUDIO"},
            {"FFmpeg + speech detection model","FFmpeg + modelo de detección de voz"},
            {"Already installed","Ya instalado"},
            {"Included in this installer","Incluido en este instalador"},
            {"Premiere Pro 2022 or newer required","Requiere Premiere Pro 2022 o posterior"},
            {"INSTALL LOCATION","UBICACIÓN DE INSTALACIÓN"},
            {"Create a desktop shortcut","Crear un acceso directo en el escritorio"},
            {"Preview — installation disabled","Vista previa: instalación desactivada"},
            {"Ready when you are","Listo para instalar"},
            {"Offline setup · No account required","Instalación sin conexión · No requiere cuenta"},
            {"Close Premiere Pro and RalroNia first.","Cierra Premiere Pro y RalroNia antes de continuar."},
            {"Your projects, settings and shared WebView2 runtime will be kept.","Se conservarán tus proyectos, ajustes y el WebView2 compartido."},
            {"Uninstall","Desinstalar"},
            {"Close","Cerrar"},
            {"Open RalroNia","Abrir RalroNia"},{"Try again","Intentar de nuevo"},
            {"Removing RalroNia","Eliminando RalroNia"},
            {"RalroNia has been removed","RalroNia se ha eliminado"},
            {"Your projects and settings have been kept.","Se han conservado tus proyectos y ajustes."},
            {"Premiere: Window → Extensions → RalroNia Connector","Premiere: Ventana → Extensiones → RalroNia Connector"},
            {"Setup could not finish","No se pudo completar la instalación"},
            {"No project files were changed.","No se modificó ningún archivo de proyecto."},
            {"Theme","Tema"},{"Palette","Paleta"},{"Wine","Vino"},{"Blue","Azul"},{"Dark","Oscuro"},{"Light","Claro"},
            {"Language","Idioma"},
            {"Find your media. Keep editing.","Encuentra tus archivos sin interrumpir la edición."},
            {"Search local folders, preview media and insert at the Premiere playhead. Open AnyNow with your own shortcut.","Busca en carpetas locales, consulta vistas previas e inserta archivos en el cursor de reproducción de Premiere. Abre AnyNow con tu atajo."},
            {"VERSION 1.0  /  WINDOWS x64","VERSIÓN 1.0  /  WINDOWS x64"},
            {"VERSION 1.2  /  WINDOWS x64","VERSIÓN 1.2  /  WINDOWS x64"},
            {"7-DAY TRIAL","PRUEBA DE 7 DÍAS"},
            {"PREMIERE 2024 TEST / 14 DAYS","PRUEBA PREMIERE 2024 / 14 DÍAS"},
            {"7 days from first launch. Reinstalling does not restart the trial.","7 días desde la primera apertura. Reinstalar no reinicia la prueba."},
            {"Private compatibility test. 14 days from first launch, separate from your old trial.","Prueba privada de compatibilidad. 14 días desde la primera apertura, independiente de la prueba anterior."},
            {"This file does not contain the installation package.","Este archivo no contiene el paquete de instalación."},
            {"Unsafe package path.","Ruta no segura en el paquete."},
            {"Package path escapes its destination.","La ruta del paquete sale de la carpeta de destino."},
            {"Installation through symbolic links or junctions is not supported.","No se puede instalar mediante enlaces simbólicos o uniones."},
            {"The extraction folder must be empty.","La carpeta de extracción debe estar vacía."},
            {"Package manifest is missing.","Falta el manifiesto del paquete."},
            {"Invalid package manifest.","Manifiesto del paquete no válido."},
            {"Unexpected package entry.","Archivo inesperado en el paquete."},
            {"The installation package is damaged: ","El paquete de instalación está dañado: "},
            {"Unpacking and verifying files","Extrayendo y verificando archivos"},
            {"Package files are missing.","Faltan archivos del paquete."},
            {"This folder is not a RalroNia installation: ","Esta carpeta no contiene una instalación de RalroNia: "},
            {"Unsafe temporary folder.","Carpeta temporal no segura."},
            {"Save your project and close Premiere Pro and RalroNia, then try again.","Guarda el proyecto, cierra Premiere Pro y RalroNia e inténtalo de nuevo."},
            {"RalroNia requires Windows 10 or 11 (64-bit).","RalroNia requiere Windows 10 u 11 de 64 bits."},
            {"Update Windows before installing RalroNia. Microsoft .NET Framework 4.8 or newer is required.","Actualiza Windows antes de instalar RalroNia. Se requiere Microsoft .NET Framework 4.8 o posterior."},
            {"At least 2 GB of free disk space is required for installation.","Se necesitan al menos 2 GB de espacio libre para instalar."},
            {"The destination contains files from another installation. Move them before installing RalroNia.","El destino contiene archivos de otra instalación. Muévelos antes de instalar RalroNia."},
            {"An unrecognized connector occupies the installation folder.","Un conector desconocido ocupa la carpeta de instalación."},
            {"The desktop application is missing.","Falta la aplicación en el paquete."},
            {"Installing Microsoft Edge WebView2 Runtime","Instalando Microsoft Edge WebView2"},
            {"WebView2 installation is still running. Wait for it to finish, then try again.","La instalación de WebView2 sigue en curso. Espera a que termine e inténtalo de nuevo."},
            {"WebView2 could not be installed (code ","No se pudo instalar WebView2 (código "},
            {"). Restart Windows and try again.","). Reinicia Windows e inténtalo de nuevo."},
            {"Installing RalroNia and the Premiere connector","Instalando RalroNia y el conector de Premiere"},
            {"Adding shortcuts and uninstall support","Creando accesos directos y la opción de desinstalación"},
            {"Setup failed and could not restore every file. Previous files are preserved in .previous folders next to the installation.","La instalación falló y no pudo restaurar todos los archivos. Los anteriores se conservan en carpetas .previous junto a la instalación."},
            {"RalroNia is installed","RalroNia está instalado"},
            {"The selected folder is not a RalroNia installation.","La carpeta seleccionada no contiene una instalación de RalroNia."},
            {"The installation location could not be verified.","No se pudo verificar la ubicación de instalación."}
        };
        /// <summary>
        /// Portuguese table with the same keys and the same lookup rules as the Spanish one. A key
        /// added to only one table leaves that language showing English for it. A duplicate key
        /// would likewise throw when the class is first initialized.
        /// </summary>
        private static readonly Dictionary<string, string> Pt = new Dictionary<string, string> {
            {"Not installed","Não instalado"},
            {"Install the per-version preview first. The old shared connector cannot be removed for just one version.","Instale primeiro a preview por versão. O connector antigo compartilhado não permite remover só uma versão."},
            {"Choose an existing RalroNia installation to manage its connectors.","Escolha uma instalação existente do RalroNia para gerenciar seus connectors."},
            {"Choose your Premiere versions","Escolha suas versões do Premiere"},
            {"Remove selected connectors","Remover connectors selecionados"},
            {"Folder…","Pasta…"},
            {"Detected","Detectado"},
            {"Not detected","Não encontrado"},
            {"Not verified","Não verificado"},
            {"The old shared connector is backed up. Only selected versions replace it.","O connector antigo fica em backup. Só as versões selecionadas o substituem."},
            {"Choose the Premiere installation folder.","Escolha a pasta de instalação do Premiere."},
            {"The selected folder belongs to a different Premiere version.","A pasta pertence a outra versão do Premiere."},
            {"The selected folder does not contain Adobe Premiere Pro.exe.","A pasta não contém Adobe Premiere Pro.exe."},
            {"This preview supports Premiere Pro 2022 through 2026 only.","Esta preview suporta somente Premiere Pro 2022 a 2026."},
            {"The connector can be prepared before Premiere is installed.","Você pode preparar o connector antes de instalar o Premiere."},
            {"Select at least one Premiere version.","Selecione pelo menos uma versão do Premiere."},
            {"Installed","Instalado"},{"Removed","Removido"},{"Failed","Falhou"},
            {"Some connectors could not be installed","Não foi possível concluir a operação em todos os connectors"},
            {"Check the result for each version. Open the log for details.","Confira o resultado de cada versão. Abra o log para ver os detalhes."},
            {"Open installation log","Abrir log da instalação"},
            {"Install selected connectors","Instalar connectors selecionados"},
            {"Remove only the selected connectors? RalroNia and your projects will be kept.","Remover somente os connectors selecionados? O RalroNia e seus projetos serão mantidos."},
            {"The connector package does not match the selected Premiere version.","O pacote do connector não corresponde à versão selecionada."},
            {"The connector signature is incomplete.","A assinatura do connector está incompleta."},
            {"The connector files have changed after signing.","Os arquivos do connector mudaram depois da assinatura."},
            {"An unsigned file was added to the connector.","Um arquivo sem assinatura foi adicionado ao connector."},
            {"Browse…","Procurar…"},
            {"Choose the RalroNia installation folder.","Escolha a pasta de instalação do RalroNia."},
            {"Choose an absolute local installation folder.","Escolha um caminho completo de pasta neste computador."},
            {"Invalid installation folder.","Pasta de instalação inválida."},
            {"Choose a folder, not a file or drive root.","Escolha uma pasta, não um arquivo nem a raiz de uma unidade."},
            {"The destination drive is unavailable.","A unidade de destino não está disponível."},
            {"The installation folder is not writable. Choose another folder.","Não é possível gravar na pasta escolhida. Escolha outra pasta."},
            {"Update in the existing folder, or uninstall RalroNia before changing its location.","Atualize na pasta atual ou desinstale o RalroNia antes de alterar o local de instalação."},
            {"RalroNia Setup","Instalador do RalroNia"},
            {"Uninstall RalroNia","Desinstalar RalroNia"},
            {"RalroNia Trial Setup","Instalador de teste do RalroNia"},{"Uninstall RalroNia Trial","Desinstalar teste do RalroNia"},
            {"Install RalroNia Trial","Instalar teste do RalroNia"},{"Install RalroNia Test","Instalar RalroNia de teste"},
            {"RalroNia Premiere 2024 Test Setup","Instalador de teste do RalroNia para Premiere 2024"},{"Uninstall RalroNia Test","Desinstalar RalroNia de teste"},
            {"RalroNia Setup is already open.","O instalador do RalroNia já está aberto."},
            {"Details: ","Detalhes: "},
            {"Install RalroNia","Instalar RalroNia"},
            {"Desktop app, local audio engine and Premiere connector.","Aplicativo, processamento local de áudio e conector para o Premiere."},
            {"Remove the app and its Premiere connector.","Remova o aplicativo e seu conector para o Premiere."},
            {"DESKTOP APP","APLICATIVO"},
            {"PREMIERE CONNECTOR","CONECTOR DO PREMIERE"},
            {"LOCAL AUDIO ENGINE","PROCESSAMENTO LOCAL"},
            {"FFmpeg + speech detection model","FFmpeg + modelo de detecção de fala"},
            {"Already installed","Já instalado"},
            {"Included in this installer","Incluído neste instalador"},
            {"Premiere Pro 2022 or newer required","Requer Premiere Pro 2022 ou mais recente"},
            {"INSTALL LOCATION","LOCAL DE INSTALAÇÃO"},
            {"Create a desktop shortcut","Criar atalho na área de trabalho"},
            {"Preview — installation disabled","Prévia — instalação desativada"},
            {"Ready when you are","Pronto para instalar"},
            {"Offline setup · No account required","Instalação offline · Sem necessidade de conta"},
            {"Close Premiere Pro and RalroNia first.","Feche o Premiere Pro e o RalroNia antes de continuar."},
            {"Your projects, settings and shared WebView2 runtime will be kept.","Seus projetos, configurações e o WebView2 compartilhado serão preservados."},
            {"Uninstall","Desinstalar"},
            {"Close","Fechar"},
            {"Open RalroNia","Abrir RalroNia"},{"Try again","Tentar novamente"},
            {"Removing RalroNia","Removendo RalroNia"},
            {"RalroNia has been removed","RalroNia removido"},
            {"Your projects and settings have been kept.","Seus projetos e configurações foram preservados."},
            {"Premiere: Window → Extensions → RalroNia Connector","Premiere: Janela → Extensões → RalroNia Connector"},
            {"Setup could not finish","Não foi possível concluir a instalação"},
            {"No project files were changed.","Nenhum arquivo de projeto foi alterado."},
            {"Theme","Tema"},{"Palette","Paleta"},{"Wine","Vinho"},{"Blue","Azul"},{"Dark","Escuro"},{"Light","Claro"},
            {"Language","Idioma"},
            {"Find your media. Keep editing.","Encontre suas mídias sem interromper a edição."},
            {"Search local folders, preview media and insert at the Premiere playhead. Open AnyNow with your own shortcut.","Pesquise pastas locais, veja prévias e insira mídias na posição do cursor do Premiere. Abra o AnyNow com seu próprio atalho."},
            {"VERSION 1.0  /  WINDOWS x64","VERSÃO 1.0  /  WINDOWS x64"},
            {"VERSION 1.2  /  WINDOWS x64","VERSÃO 1.2  /  WINDOWS x64"},
            {"7-DAY TRIAL","TESTE DE 7 DIAS"},
            {"PREMIERE 2024 TEST / 14 DAYS","TESTE PREMIERE 2024 / 14 DIAS"},
            {"7 days from first launch. Reinstalling does not restart the trial.","7 dias a partir da primeira abertura. Reinstalar não reinicia o teste."},
            {"Private compatibility test. 14 days from first launch, separate from your old trial.","Teste privado de compatibilidade. 14 dias da primeira abertura, independente do teste anterior."},
            {"This file does not contain the installation package.","Este arquivo não contém o pacote de instalação."},
            {"Unsafe package path.","Caminho inseguro no pacote."},
            {"Package path escapes its destination.","O caminho do pacote sai da pasta de destino."},
            {"Installation through symbolic links or junctions is not supported.","Não é possível instalar através de links simbólicos ou junções."},
            {"The extraction folder must be empty.","A pasta de extração precisa estar vazia."},
            {"Package manifest is missing.","Manifesto do pacote ausente."},
            {"Invalid package manifest.","Manifesto do pacote inválido."},
            {"Unexpected package entry.","Arquivo inesperado no pacote."},
            {"The installation package is damaged: ","O pacote de instalação está corrompido: "},
            {"Unpacking and verifying files","Extraindo e verificando os arquivos"},
            {"Package files are missing.","Há arquivos ausentes no pacote."},
            {"This folder is not a RalroNia installation: ","Esta pasta não é uma instalação do RalroNia: "},
            {"Unsafe temporary folder.","Pasta temporária insegura."},
            {"Save your project and close Premiere Pro and RalroNia, then try again.","Salve seu projeto e feche o Premiere Pro e o RalroNia. Depois, tente novamente."},
            {"RalroNia requires Windows 10 or 11 (64-bit).","O RalroNia requer Windows 10 ou 11 de 64 bits."},
            {"Update Windows before installing RalroNia. Microsoft .NET Framework 4.8 or newer is required.","Atualize o Windows antes de instalar o RalroNia. É necessário o Microsoft .NET Framework 4.8 ou mais recente."},
            {"At least 2 GB of free disk space is required for installation.","São necessários pelo menos 2 GB livres no disco para instalar."},
            {"The destination contains files from another installation. Move them before installing RalroNia.","O destino contém arquivos de outra instalação. Mova-os antes de instalar o RalroNia."},
            {"An unrecognized connector occupies the installation folder.","Um conector desconhecido ocupa a pasta de instalação."},
            {"The desktop application is missing.","O aplicativo está ausente no pacote."},
            {"Installing Microsoft Edge WebView2 Runtime","Instalando o Microsoft Edge WebView2"},
            {"WebView2 installation is still running. Wait for it to finish, then try again.","A instalação do WebView2 ainda está em execução. Aguarde o término e tente novamente."},
            {"WebView2 could not be installed (code ","Não foi possível instalar o WebView2 (código "},
            {"). Restart Windows and try again.","). Reinicie o Windows e tente novamente."},
            {"Installing RalroNia and the Premiere connector","Instalando o RalroNia e o conector do Premiere"},
            {"Adding shortcuts and uninstall support","Criando atalhos e o suporte à desinstalação"},
            {"Setup failed and could not restore every file. Previous files are preserved in .previous folders next to the installation.","A instalação falhou e não conseguiu restaurar todos os arquivos. Os anteriores estão preservados nas pastas .previous ao lado da instalação."},
            {"RalroNia is installed","RalroNia instalado"},
            {"The selected folder is not a RalroNia installation.","A pasta selecionada não é uma instalação do RalroNia."},
            {"The installation location could not be verified.","Não foi possível verificar o local da instalação."}
        };
    }
    /// <summary>
    /// Computes an input field's colors once at construction, then answers which border color to
    /// draw. The colors do not follow later changes to the palette or mode, so a new instance is
    /// needed after the theme changes.
    /// </summary>
    internal sealed class FieldPalette
    {
        /// <summary>
        /// Field background, taken from the "bg" role.
        /// </summary>
        internal Color Surface;
        internal Color Text;
        /// <summary>
        /// Text blended 72 percent toward Surface, which gives a color between the two that is
        /// closer to the text.
        /// </summary>
        internal Color Muted;
        /// <summary>
        /// Text blended 45 percent toward Surface, closer to the background than Muted. It serves
        /// as the resting and disabled border.
        /// </summary>
        internal Color Border;
        /// <summary>
        /// Mostly background, with 12 percent of the primary color mixed in.
        /// </summary>
        internal Color Hover;
        internal Color Accent;
        internal Color Error;

        /// <summary>
        /// Uses the light argument, not Appearance.Light, together with the global Palette at the
        /// time of construction. Any role missing for a custom palette throws here, from
        /// PaletteColor.
        /// </summary>
        internal FieldPalette(bool light)
        {
            Surface = Appearance.PaletteColor("bg", light, Appearance.Palette);
            Text = Appearance.PaletteColor("text", light, Appearance.Palette);
            // Depends on Text and Surface being assigned first, which is why these two lookups
            // come before the mixes.
            Muted = Appearance.Mix(Text, Surface, 72);
            Border = Appearance.Mix(Text, Surface, 45);
            // Mix puts the Surface weight first, so the result is 88 percent background and 12
            // percent primary.
            Hover = Appearance.Mix(Surface, Appearance.PaletteColor("primary", light, Appearance.Palette), 88);
            Accent = Appearance.PaletteColor("primary-ink", light, Appearance.Palette);
            Error = Appearance.PaletteColor("error", light, Appearance.Palette);
        }

        /// <summary>
        /// Chooses the border color from field state in fixed priority: disabled, then invalid,
        /// then focus, then hover, then the resting border. For example, an enabled field that is
        /// both invalid and focused gets Error, while a disabled invalid field gets Border.
        /// </summary>
        internal Color Edge(bool enabled, bool invalid, bool focus, bool hover)
        {
            // Disabled is checked first, so a disabled field shows no error, focus or hover
            // highlight even if those flags are set.
            if (!enabled) return Border;
            // Error outranks focus, so an invalid value stays visible while the user is typing in
            // the field.
            if (invalid) return Error;
            if (focus) return Accent;
            // Hover only shows when the field is enabled, valid and unfocused.
            if (hover) return Muted;
            return Border;
        }
    }
}
