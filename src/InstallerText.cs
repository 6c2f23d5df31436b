/*
 * Translates the installer's English interface strings into Portuguese or Spanish using a fixed
 * table that the static constructor fills once. T reads the Appearance language flags to pick a
 * column. It then tries an exact match, then a prefix match against entries ending in ": ", and
 * then a split for "Premiere Pro …: …" labels where only the tail is translated. Anything still
 * unmatched goes to Appearance.T. The table is only read after type initialization, so callers
 * need no setup before calling T.
 */
using System;
using System.Collections.Generic;

namespace RenriMex {
/// <summary>
/// Holds the English-to-translation table and the lookup rules that also handle messages with a
/// variable tail such as a file or folder path.
/// </summary>
internal static class InstallerText {
    /// <summary>
    /// Maps each exact English string to a two-element array: index 0 is Portuguese and index 1 is
    /// Spanish, which matches the column T computes. It is written only by Add during static
    /// construction.
    /// </summary>
    private static readonly Dictionary<string, string[]> Words = new Dictionary<string, string[]>();

    /// <summary>
    /// Returns the text for the active language. Null becomes an empty string rather than an
    /// exception. The lookup order matters because a prefix entry must be tried only after an exact
    /// match has failed.
    /// </summary>
    internal static string T(string value) {
        if (value == null) {
            return "";
        }
        // With neither language flag set, the English input comes back untouched, even if it has
        // no table entry, and Appearance.T is not consulted.
        if (!Appearance.Portuguese && !Appearance.Spanish) {
            return value;
        }
        // Spanish takes priority: if both flags were set, column 1 (Spanish) is used. Portuguese
        // is column 0 only when Spanish is off.
        int column = Appearance.Spanish ? 1 : 0;
        string[] entry;
        // An exact hit returns the stored text directly; for example "Back" with Spanish active
        // yields "Atrás".
        if (Words.TryGetValue(value, out entry)) {
            return entry[column];
        }
        // Keys ending in ": " act as message prefixes followed by variable text. In the table, no
        // prefix key starts another prefix key, so at most one can match and dictionary
        // enumeration order does not affect the result. The tail after the prefix is copied
        // untranslated, so "A personal file conflicts with the new installation: C:\x" in
        // Portuguese becomes "Um arquivo pessoal está em conflito com a nova instalação: C:\x".
        foreach (KeyValuePair<string, string[]> pair in Words) {
            if (pair.Key.EndsWith(": ", StringComparison.Ordinal) && value.StartsWith(pair.Key, StringComparison.Ordinal)) {
                return pair.Value[column] + value.Substring(pair.Key.Length);
            }
        }
        // Finds the first ": " so a label and its value can be separated for the Premiere case
        // below.
        int separator = value.IndexOf(": ", StringComparison.Ordinal);
        // "Premiere Pro " itself contains no ": ", so whenever the prefix matches, separator > 0
        // simply means a ": " exists after it. The label through ": " is kept verbatim and only
        // the remainder is translated. For example, "Premiere Pro Beta: Included" in Spanish gives
        // "Premiere Pro Beta: " + T("Included") = "Premiere Pro Beta: Incluido". The recursion
        // always receives a shorter string, so it ends.
        if (value.StartsWith("Premiere Pro ", StringComparison.Ordinal) && separator > 0) {
            return value.Substring(0, separator + 2) + T(value.Substring(separator + 2));
        }
        // Strings this table cannot resolve are passed on to Appearance.T unchanged.
        return Appearance.T(value);
    }

    /// <summary>
    /// Portuguese must come before Spanish because T indexes the array by position. Dictionary.Add
    /// throws on a duplicate English key, and inside the static constructor that would make the
    /// whole type fail to initialize, so each English string may appear only once.
    /// </summary>
    private static void Add(string english, string portuguese, string spanish) {
        Words.Add(english, new string[] { portuguese, spanish });
    }

    /// <summary>
    /// Runs once, before the first call to T. Entries whose English ends in ": " become prefix
    /// entries that T matches by StartsWith. All other entries match only when the whole string is
    /// identical, including case, punctuation and the "…" character.
    /// </summary>
    static InstallerText() {
        Add("Make yourself at home.", "Fique à vontade.", "Estás en casa.");
        Add("Choose your language. We will get everything ready together.", "Escolha seu idioma. Vamos deixar tudo pronto para editar.", "Elige tu idioma. Vamos a dejar todo listo para editar.");
        Add("You can change this later in the app.", "Você pode mudar isso depois no app.", "Puedes cambiarlo después en la aplicación.");
        Add("Setup finished, but its log could not be saved.", "A instalação terminou, mas não foi possível salvar o log.", "La instalación terminó, pero no se pudo guardar el registro.");
        Add("Preview", "Prévia", "Vista previa");
        Add("Minimize", "Minimizar", "Minimizar");
        Add("Back", "Voltar", "Atrás");
        Add("Cancel", "Cancelar", "Cancelar");
        Add("Unknown", "Não identificada", "Sin identificar");
        Add("Appearance", "Aparência", "Apariencia");
        Add("Prepare", "Preparar", "Preparar");
        // This entry is the same in all three languages, so an exact lookup returns it here
        // instead of falling through to Appearance.T.
        Add("Premiere", "Premiere", "Premiere");
        Add("Included", "Incluído", "Incluido");
        Add("Finish", "Concluir", "Finalizar");
        Add("INSTALLED", "INSTALADO", "INSTALADO");
        Add("INSTALL LOCATION", "PASTA DE INSTALAÇÃO", "CARPETA DE INSTALACIÓN");
        Add("THIS PACKAGE", "ESTE INSTALADOR", "ESTE INSTALADOR");
        Add("Install location", "Pasta de instalação", "Carpeta de instalación");
        Add("Choose the RalroNia installation folder.", "Escolha a pasta de instalação do RalroNia.", "Elige la carpeta de instalación de RalroNia.");
        Add("Reinstall", "Reinstalar", "Reinstalar");
        Add("Update", "Atualizar", "Actualizar");
        Add("Uninstall", "Desinstalar", "Desinstalar");
        Add("Continue", "Continuar", "Continuar");
        Add("Remove RalroNia? Your license, trial, preferences and library will be kept.", "Desinstalar o RalroNia? Sua licença, trial, preferências e biblioteca serão mantidas.", "¿Desinstalar RalroNia? Se conservarán tu licencia, prueba, preferencias y biblioteca.");
        Add("RalroNia, MelleNex and Nowload. Everything stays on your PC.", "RalroNia, MelleNex e Nowload. Tudo fica no seu PC.", "RalroNia, MelleNex y Nowload. Todo se queda en tu PC.");
        Add("Included in RalroNia", "Incluído no RalroNia", "Incluido en RalroNia");
        Add("Review pauses and apply cuts to your Premiere sequence.", "Revise as pausas e aplique os cortes na sua sequência do Premiere.", "Revisa las pausas y aplica los cortes a tu secuencia de Premiere.");
        Add("Find your files and send them to the Premiere timeline.", "Encontre seus arquivos e envie para a timeline do Premiere.", "Encuentra tus archivos y envíalos a la línea de tiempo de Premiere.");
        Add("Download MP3 or MP4 from a link, ready for editing.", "Baixe MP3 ou MP4 por link, pronto para editar.", "Descarga MP3 o MP4 desde un enlace, listo para editar.");
        Add("License, trial, preferences, palettes and download history are preserved.", "Licença, trial, preferências, paletas e histórico de downloads são preservados.", "Se conservan la licencia, la prueba, las preferencias, las paletas y el historial de descargas.");
        Add("Ready for your next edit.", "Tudo pronto para sua próxima edição.", "Todo listo para tu próxima edición.");
        // Although this key contains ": ", it does not end with it, so it is matched only as a
        // whole string and never used as a prefix. It also does not start with "Premiere Pro ", so
        // the split rule never applies to it.
        Add("Premiere: Window → Extensions → RalroNia Connector", "Premiere: Janela → Extensões → RalroNia Connector", "Premiere: Ventana → Extensiones → RalroNia Connector");
        Add("Your projects and personal data have been kept.", "Seus projetos e dados pessoais foram mantidos.", "Se han conservado tus proyectos y datos personales.");
        Add("Offline setup · Windows x64", "Instalação offline · Windows x64", "Instalación sin conexión · Windows x64");
        Add("Uninstall RalroNia", "Desinstalar RalroNia", "Desinstalar RalroNia");
        Add("RalroNia is already here.", "O RalroNia já está aqui.", "RalroNia ya está aquí.");
        Add("Your next edit starts here.", "Sua próxima edição começa aqui.", "Tu próxima edición empieza aquí.");
        Add("Your personal data stays on this PC.", "Seus dados pessoais continuam neste PC.", "Tus datos personales se quedan en este PC.");
        Add("A newer version is installed. This package cannot downgrade it.", "Há uma versão mais recente instalada. Este instalador não pode voltar à versão anterior.", "Hay una versión más reciente instalada. Este instalador no puede volver a una versión anterior.");
        Add("You already have this version. You can reinstall it safely.", "Você já tem esta versão. Pode reinstalá-la com segurança.", "Ya tienes esta versión. Puedes reinstalarla de forma segura.");
        Add("Update the app and connectors while keeping your setup.", "Atualize o app e os connectors mantendo suas preferências.", "Actualiza la app y los connectors conservando tus preferencias.");
        Add("Install the app and connect it to your Premiere versions.", "Instale o app e conecte às suas versões do Premiere.", "Instala la app y conéctala a tus versiones de Premiere.");
        Add("Connect your Premiere.", "Conecte seu Premiere.", "Conecta tu Premiere.");
        Add("Detected versions are selected. You can choose others or locate a custom folder.", "As versões encontradas estão marcadas. Você pode escolher outras ou indicar uma pasta diferente.", "Las versiones detectadas están marcadas. Puedes elegir otras o indicar una carpeta diferente.");
        Add("Ready to remove RalroNia?", "Pronto para desinstalar o RalroNia?", "¿Listo para desinstalar RalroNia?");
        Add("Your editing tools.", "Suas ferramentas de edição.", "Tus herramientas de edición.");
        Add("The app and its connectors will be removed. Your personal data will be kept.", "O app e seus connectors serão removidos. Seus dados pessoais serão mantidos.", "Se eliminarán la app y sus connectors. Se conservarán tus datos personales.");
        Add("RalroNia, MelleNex and Nowload, with your selected Premiere connectors.", "RalroNia, MelleNex e Nowload, com os connectors do Premiere selecionados.", "RalroNia, MelleNex y Nowload, con los connectors de Premiere seleccionados.");
        Add("Restoring your setup…", "Restaurando sua instalação…", "Restaurando tu instalación…");
        Add("Removing RalroNia…", "Desinstalando o RalroNia…", "Desinstalando RalroNia…");
        Add("Making everything ready…", "Preparando tudo…", "Preparando todo…");
        Add("Keep this window open until setup finishes.", "Mantenha esta janela aberta até a instalação terminar.", "Mantén esta ventana abierta hasta que termine la instalación.");
        Add("RalroNia has been removed.", "O RalroNia foi desinstalado.", "RalroNia se ha desinstalado.");
        Add("You are ready to edit.", "Tudo pronto para editar.", "Todo listo para editar.");
        Add("Your personal data has been kept.", "Seus dados pessoais foram mantidos.", "Se han conservado tus datos personales.");
        Add("RalroNia and the selected Premiere connectors are installed.", "O RalroNia e os connectors do Premiere selecionados estão instalados.", "RalroNia y los connectors de Premiere seleccionados están instalados.");
        Add("Install selected connectors", "Instalar connectors selecionados", "Instalar connectors seleccionados");
        Add("Cancel setup and restore the previous installation?", "Cancelar e restaurar a instalação anterior?", "¿Cancelar y restaurar la instalación anterior?");
        Add("Cancelling safely. If a Windows component is installing, wait for it to finish.", "Cancelando com segurança. Se um componente do Windows estiver sendo instalado, aguarde a conclusão.", "Cancelando de forma segura. Si se está instalando un componente de Windows, espera a que termine.");
        Add("RalroNia was found in this folder. Reopen setup to update it safely.", "O RalroNia foi encontrado nesta pasta. Abra o instalador novamente para atualizar com segurança.", "Se encontró RalroNia en esta carpeta. Abre el instalador de nuevo para actualizar de forma segura.");
        Add("Your personal data is kept.", "Seus dados pessoais são preservados.", "Tus datos personales se conservan.");
        Add("RalroNia is open. Save your work. Setup will close it before continuing.", "O RalroNia está aberto. Salve seu trabalho. O instalador vai fechá-lo antes de continuar.", "RalroNia está abierto. Guarda tu trabajo. El instalador lo cerrará antes de continuar.");
        Add("Choose an existing RalroNia installation to manage its connectors.", "Escolha uma instalação existente do RalroNia para gerenciar seus connectors.", "Elige una instalación existente de RalroNia para gestionar sus connectors.");
        Add("Some connectors could not be installed", "Alguns connectors não puderam ser instalados", "No se pudieron instalar algunos connectors");
        Add("Open installation log", "Abrir registro da instalação", "Abrir registro de instalación");
        Add("Your license, trial, preferences and library remain on this PC.", "Sua licença, trial, preferências e biblioteca continuam neste PC.", "Tu licencia, prueba, preferencias y biblioteca siguen en este PC.");
        Add("Setup cancelled.", "Instalação cancelada.", "Instalación cancelada.");
        Add("Setup could not finish.", "A instalação não pôde terminar.", "La instalación no pudo terminar.");
        Add("Read the details below before trying again.", "Leia os detalhes abaixo antes de tentar novamente.", "Lee los detalles de abajo antes de volver a intentarlo.");
        Add("Your previous installation has been restored.", "Sua instalação anterior foi restaurada.", "Se ha restaurado tu instalación anterior.");
        Add("No changes were committed. Check the recovery log.", "As alterações não foram concluídas. Confira o registro de recuperação.", "No se completaron los cambios. Consulta el registro de recuperación.");
        Add("Recovery needs attention. Your backup copies have been kept.", "A recuperação precisa de atenção. Suas cópias de segurança foram mantidas.", "La recuperación necesita atención. Se han conservado tus copias de seguridad.");
        Add("Remove only the selected connectors? RalroNia and your projects will be kept.", "Remover apenas os connectors selecionados? O RalroNia e seus projetos serão mantidos.", "¿Eliminar solo los connectors seleccionados? Se conservarán RalroNia y tus proyectos.");
        Add("The installed version file is invalid.", "O arquivo de versão da instalação é inválido.", "El archivo de versión de la instalación no es válido.");
        Add("Installation cancelled. Your previous installation has been restored.", "Instalação cancelada. Sua instalação anterior foi restaurada.", "Instalación cancelada. Se ha restaurado tu instalación anterior.");
        // The trailing ": " makes this a prefix entry, so whatever text follows it in a message is
        // appended to the translation unchanged.
        Add("A personal file conflicts with the new installation: ", "Um arquivo pessoal está em conflito com a nova instalação: ", "Un archivo personal entra en conflicto con la nueva instalación: ");
        // This is also a prefix entry, and the translated prefixes keep the same trailing ": " so
        // the appended tail stays correctly spaced.
        Add("A personal file changed during installation. Both copies have been kept: ", "Um arquivo pessoal mudou durante a instalação. As duas cópias foram mantidas: ", "Un archivo personal cambió durante la instalación. Se conservaron ambas copias: ");
        Add("RalroNia is still open. Close it, then try again.", "O RalroNia continua aberto. Feche-o e tente novamente.", "RalroNia sigue abierto. Ciérralo y vuelve a intentarlo.");
        Add("A newer RalroNia version is installed. Use its installer to reinstall; this package cannot downgrade it.", "Há uma versão mais recente do RalroNia instalada. Use o instalador dessa versão para reinstalar. Este pacote não pode voltar à versão anterior.", "Hay una versión más reciente de RalroNia instalada. Usa el instalador de esa versión para reinstalarla. Este paquete no puede volver a una versión anterior.");
        Add("The connector destination is missing.", "A pasta de destino do connector não foi informada.", "No se ha indicado la carpeta de destino del connector.");
        Add("The recovery folder must be empty.", "A pasta de recuperação precisa estar vazia.", "La carpeta de recuperación debe estar vacía.");
        Add("The recovery folder cannot be inside the connector folder.", "A pasta de recuperação não pode ficar dentro da pasta do connector.", "La carpeta de recuperación no puede estar dentro de la carpeta del connector.");
        // This is a prefix entry where the recovery folder path follows the colon and is carried
        // over as is.
        Add("Setup failed and some connectors could not be restored. Recovery copies are kept in: ", "A instalação falhou e alguns connectors não puderam ser restaurados. As cópias de recuperação estão em: ", "La instalación falló y no se pudieron restaurar algunos connectors. Las copias de recuperación están en: ");
        // This entry ends with a period rather than ": ", so only an exact match of the full
        // sentence translates it.
        Add("Setup failed and could not restore every file. Previous files are preserved in .previous folders next to the installation.", "A instalação falhou e não conseguiu restaurar todos os arquivos. Os arquivos anteriores foram mantidos em pastas .previous ao lado da instalação.", "La instalación falló y no pudo restaurar todos los archivos. Los archivos anteriores se conservan en carpetas .previous junto a la instalación.");
    }
}
}
