/*
 * Renders a static Russian-language privacy policy page as a Blazor component whose render tree is
 * built by hand rather than from Razor markup. The browser title comes from the localized
 * "PrivacyPolicy" string. The body is a centered SVG logo, a heading, and one MudText per entry of
 * the Sections table, with each entry's text inserted as raw markup. After the first render, the
 * same localized string is passed to a JavaScript function that updates the page's meta tags, and
 * one more render is requested.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using TgAdNetwork.Shared.ResourceFiles;

namespace TgAdNetwork.Pages;

/// <summary>
/// The router maps this path to the component. The injected properties at the bottom of the class
/// are filled in before any lifecycle or render method runs.
/// </summary>
[Route("/privacy-policy")]
public class Privacy_Policy:ComponentBase
{
    /// <summary>
    /// A complete SVG document passed as the MudIcon Icon parameter in the logo block. It is kept
    /// as one literal, so any edit must leave it valid SVG or the icon will not draw.
    /// </summary>
    private const string LogoIcon = "<?xml version=\"1.0\" standalone=\"no\"?> <!DOCTYPE svg PUBLIC \"-//W3C//DTD SVG 20010904//EN\"  \"http://www.w3.org/TR/2001/REC-SVG-20010904/DTD/svg10.dtd\"> <svg version=\"1.0\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 1000.000000 1000.000000\"  preserveAspectRatio=\"xMidYMid meet\">  <g transform=\"translate(0.000000,1000.000000) scale(0.100000,-0.100000)\" fill=\"linear-gradient(90deg, rgba(131,58,180,1) 0%, rgba(253,29,29,1) 50%, rgba(252,176,69,1) 100%);border-radius:10px;\" stroke=\"none\"> <path d=\"M4585 9221 c-27 -10 -387 -148 -800 -306 -412 -158 -991 -379 -1285 -492 -294 -112 -555 -214 -579 -226 -48 -24 -91 -69 -91 -96 0 -9 13 -30 29 -45 25 -24 96 -49 392 -142 l362 -113 91 58 c206 131 1084 680 1206 754 36 22 83 52 105 67 116 78 196 120 230 120 54 0 45 -27 -32 -95 -144 -129 -446 -400 -528 -474 -54 -50 -207 -187 -235 -211 -10 -8 -114 -102 -232 -208 -248 -222 -222 -175 -238 -438 -6 -93 -15 -221 -20 -284 -14 -162 -14 -160 13 -160 36 0 76 30 213 162 71 69 152 146 179 171 l50 45 30 -22 c17 -13 109 -81 205 -151 96 -71 234 -171 305 -224 158 -116 186 -131 246 -131 36 0 55 6 78 25 41 35 47 55 127 435 9 41 22 104 30 140 8 36 30 139 49 230 20 91 45 208 56 260 29 134 45 213 64 305 9 44 22 107 30 140 7 33 23 105 35 160 11 55 27 129 35 165 8 36 23 110 35 165 12 55 28 126 36 157 21 86 19 183 -6 223 -34 55 -97 67 -185 36z\"/> <path d=\"M7110 8358 c-374 -26 -714 -202 -1304 -677 -554 -445 -680 -541 -941 -716 -479 -321 -930 -524 -1440 -650 -218 -54 -430 -89 -935 -155 -638 -83 -875 -128 -1110 -208 -336 -115 -541 -282 -671 -547 -86 -177 -121 -354 -120 -620 0 -874 538 -1979 1179 -2423 42 -30 127 -78 187 -107 235 -116 363 -140 924 -175 85 -5 156 -8 157 -7 2 1 -30 68 -70 147 -118 237 -189 463 -240 770 -78 464 -73 876 14 1270 97 440 310 907 547 1200 359 444 944 792 1528 909 364 73 742 98 1035 67 589 -62 979 -225 1287 -538 111 -112 175 -202 239 -333 80 -166 105 -262 111 -425 6 -157 -8 -232 -60 -319 -64 -108 -168 -164 -338 -182 -228 -23 -404 36 -530 179 -59 67 -108 155 -190 337 -122 272 -181 340 -374 435 -194 95 -350 125 -603 117 -326 -10 -580 -88 -837 -255 -236 -154 -449 -368 -576 -582 -165 -278 -247 -672 -219 -1052 31 -425 155 -809 353 -1097 65 -94 219 -256 305 -320 198 -149 425 -242 712 -293 118 -21 594 -18 738 5 308 49 525 138 649 269 76 81 88 126 88 328 0 237 -28 350 -89 366 -14 3 -110 -12 -223 -35 -347 -73 -517 -85 -737 -56 -194 26 -305 71 -392 161 -61 62 -97 134 -126 247 -27 107 -21 175 25 270 42 87 98 153 177 206 141 94 249 111 731 118 484 7 690 -9 1058 -83 96 -20 198 -44 227 -55 105 -39 197 -155 237 -299 64 -226 101 -663 94 -1110 -4 -328 -8 -348 -76 -496 -97 -207 -226 -347 -461 -503 -448 -296 -883 -426 -1580 -472 -197 -13 -498 -8 -660 11 -409 48 -774 170 -1061 355 l-67 43 29 -109 c81 -311 256 -527 547 -673 715 -360 1964 -58 3212 777 462 309 1007 779 1198 1034 368 488 579 1098 642 1853 23 274 12 737 -26 1050 -110 925 -490 1909 -963 2498 -217 269 -562 477 -892 536 -105 19 -198 23 -319 14z\"/> </g> </svg> ";

    /// <summary>
    /// Each entry holds the typography and content of one MudText, and entries render in array
    /// order. The entries alternate: a body1 section heading, then a body2 paragraph. Paragraph
    /// text uses &lt;br&gt; for line breaks because it is emitted as raw HTML rather than encoded
    /// text.
    /// </summary>
    private static readonly (Typo Typo, string Markup)[] Sections =
    {
        (Typo.body1, "1. Сбор данных"),
        (Typo.body2, "1.1. Сбор и обработка данных происходит в отношении Пользователей, прошедших процедуру авторизации на Сайте. <br> " +
                     "1.2. Регистрация и авторизация в DorlaFen осуществляется только через Telegram-бота, при авторизации через Telegram, сервис получает только общедоступные данные о пользователе, такие как ID, имя, юзернейм, фотографию профиля (аватарку). <br> " +
                     "1.3. Пользовательские данные, произведённые в течение взаимодействия пользователя с DorlaFen,  например отёчты, статистика, кампании, не могут быть удалены или изменены по требованию пользователя. <br> " +
                     "1.4. Пользователи сайта, авторизуясь на Сайте, выражают свое согласие с настоящей Политикой конфиденциальности и тем самым дают свое согласие на обработку своих данных."),
        (Typo.body1, "2. Хранение, сбор, передача, обработка данных"),
        (Typo.body2, "2.1. Данные хранятся и обрабатываются на серверах так долго, сколько это необходимо для обеспечения работоспособности сервиса и доступа к функциональности. Данные не передаются третьим лицам любыми неочевидными способами <br> " +
                     "2.2. DorlaFen использует сервисы аналитики, такие как Google Analytics и Яндекс.Метрика, осуществляющие независимый от DorlaFen сбор обезличенной информации об использовании Сайта."),
        (Typo.body1, "3. Политика использования Сookie-файлов"),
        (Typo.body2, "3.1. Что такое cookie-файлы? <br> " +
                     "Сookie-файлы – это небольшие текстовые файлы, размещаемые на вашем компьютере веб-сайтами, которые вы посетили. Они широко используются для того, чтобы веб-сайты могли работать вообще или работать эффективнее, а также чтобы предоставлять необходимую информацию владельцам веб-сайта. Использование cookie-файлов – стандартная на данный момент практика для большинства веб-сайтов."),
        (Typo.body1, "3.2. Управление cookie-файлами на вашем устройстве"),
        (Typo.body2, "Мы используем cookie-файлы для  улучшения пользовательского опыта. Просматривая этот веб-сайт, вы даете свое согласие на использование cookie-файлов. Вы можете контролировать cookie-файлы и управлять их использованием через свой браузер. " +
                     "Обращаем ваше внимание на то, что удаление или блокировка cookie-файлов может отразиться на пользовательском интерфейсе веб-сайта и сделать часть компонентов веб-сайта недоступными."),
        (Typo.body1, "3.3. Управление cookie-файлами через браузер"),
        (Typo.body2, "Большинство браузеров позволяют просматривать, удалять и блокировать cookie-файлы c веб-сайтов. Обратите внимание, что в случае удаления всех cookie-файлов произойдет сброс всех ваших настроек, включая возможность отказаться от cookie-файлов, так как эта функция сама по себе требует размещения на вашем устройстве соответствующего cookie-файла, предусматривающего подобный отказ."),
        (Typo.body1, "3.4. Раскрытие информации о cookie-файлах"),
        (Typo.body2, "В следующем разделе описаны типы, категории и назначение cookie-файлов веб-сайта. Просматривая этот веб-сайт, вы даете свое согласие на использование cookie-файлов в соответствии с указанным назначением."),
        (Typo.body1, "3.5. Типы cookie-файлов"),
        (Typo.body2, "Сеансовые cookie-файлы<br> " +
                     "Такие cookie-файлы сохраняются в браузере только на протяжении вашего сеанса в браузере, т. е. до тех пор, пока вы не покинете веб-сайт.<br> " +
                     "Постоянные cookie-файлы<br> " +
                     "Такие cookie-файлы сохраняются в вашем браузере в течение установленного периода времени по завершении сеанса в браузере (если вы их не удалили).<br> " +
                     "Основные cookie-файлы (first-party cookies)<br> " +
                     "Основные cookie-файлы устанавливаются на устройстве пользователя веб-сайтом, доменное имя которого отображается в адресной строке браузера.<br> " +
                     "Сторонние cookie-файлы<br> " +
                     "Сторонние cookie-файлы устанавливаются на устройстве пользователя веб-сайтом, доменное имя которого не совпадает с доменным именем, отображаемым в адресной строке браузера. Такой cookie-файл может устанавливаться в составе загружаемых данных со стороннего ресурса (изображения, JS, встроенный фрейм (iframe) и т. д. с хост-системы с другим именем) или в составе AJAX HTTP-запроса к стороннему серверу.<br>"),
        (Typo.body1, "3.6. Типы cookie-файлов"),
        (Typo.body2, "На веб-сайте «https://dorlafen.net/» используются следующие типы файлов cookie:<br> " +
                     "Строго необходимые файлы cookie / технические файлы cookie: эти файлы cookie обеспечивают работу веб-сайта, и отключить их нельзя. Обычно они применяются в ответ на производимые вами действия, например, установить настройки конфиденциальности или заполнить какие-либо формы.<br> " +
                     "Вы может настроить свой браузер таким образом, чтобы он блокировал эти cookie-файлы или оповещал вас о них, но в этом случае некоторые компоненты веб-сайта перестанут работать. Эти cookie-файлы не хранят данные, идентифицирующие личность.<br> " +
                     "Статистические / аналитические файлы cookie: эти файлы cookie позволяют распознавать пользователей, подсчитывать их количество и собирать информацию, такую как произведенные вами операции на веб-сайте, включая информацию о посещенных веб-страницах и контенте, который вы получаете.<br> " +
                     "У вас есть возможность отказаться от записи вашей обезличенной истории просмотра в аналитические cookie-файлы на нашем веб-сайте. Информация о посещении Сайта фиксируется установленными статистическими счетчиками веб-сайта, счётчиками «Google Analytics», «Яндекс.Метрика».<br> " +
                     "Вы можете подробнее ознакомиться с политикой конфиденциальности данных сервисов и узнать, как можно отказаться от их аналитических cookie-файлов, на веб-сайтах соответствующих счетчиков.<br> " +
                     "Функциональные файлы cookie: эти файлы cookie собирают информацию о том, как пользователи взаимодействуют с веб-сайтом, что позволяет выявлять ошибки и тестировать новые функции для повышения производительности веб-сайта.<br> " +
                     "Вся информация, собираемая этими cookie-файлами, обобщается и, соответственно, является анонимной. Если вы запретите использовать эти cookie-файлы, мы не сможем отслеживать посещаемость веб-сайта и не сможем контролировать его работу.<br>"),
        (Typo.body1, "4. Дополнительные положения"),
        (Typo.body2, "4.1. Сервис имеет право направлять Пользователям уведомления о новых продуктах и услугах, специальных предложениях и различных событиях путем отправки личного сообщения через бота в Telegram. Пользователи всегда могут отказаться от получения информационных сообщений, направив письмо об этом по адресу admin@dorlafen.net. <br> " +
                     "4.2. В настоящую Политику могут быть внесены изменения. DorlaFen имеет право вносить изменения по своему усмотрению и без предварительного уведомления Пользователей. <br> " +
                     "4.3. Действующая редакция настоящей Политики размещена на Сайте и доступна в сети Интернет по адресу https://dorlafen.net/privacy-policy <br>"),
    };

    /// <summary>
    /// Builds the whole page in one pass: a PageTitle first, then an outer MudStack holding a logo
    /// stack and a content stack. The integer arguments are sequence numbers that the renderer uses
    /// to match frames between renders. They must stay constant for a given call site and increase
    /// in source order within each builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The PageTitle component sets the browser tab title. It produces no visible body content.
        builder.OpenComponent<PageTitle>(0);
        // The cast reads the localized value. The same key is used again in OnAfterRender, so the
        // tab title and meta tags show the same text.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, (string)localizer["PrivacyPolicy"])));
        builder.CloseComponent();

        // An outer vertical stack with the logo block on top and the text block below it.
        builder.OpenComponent<MudStack>(3);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(page =>
        {
            // This inner stack exists only to center the logo on both axes.
            page.OpenComponent<MudStack>(5);
            page.AddAttribute(6, "AlignItems", (AlignItems?)AlignItems.Center);
            page.AddAttribute(7, "Justify", (Justify?)Justify.Center);
            page.AddAttribute(8, "ChildContent", (RenderFragment)(logo =>
            {
                logo.OpenComponent<MudIcon>(9);
                // Size.Large fixes the rendered size of the icon. The SVG's viewBox and
                // preserveAspectRatio scale the drawing to fit that size.
                logo.AddAttribute(10, "Size", Size.Large);
                logo.AddAttribute(11, "Icon", LogoIcon);
                logo.CloseComponent();
            }));
            page.CloseComponent();

            // The second inner stack has default alignment, so the section texts keep their own
            // alignment while only the page heading is centered.
            page.OpenComponent<MudStack>(12);
            page.AddAttribute(13, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(14);
                content.AddAttribute(15, "Align", Align.Center);
                content.AddAttribute(16, "Typo", Typo.h6);
                // The heading text is fixed Russian text and is not localized. Only the browser
                // title goes through the localizer.
                content.AddAttribute(17, "ChildContent", Markup("Политика конфиденциальности DorlaFen.net"));
                content.CloseComponent();

                // The loop reuses sequence numbers 18 to 20 on every pass. That is the normal
                // pattern for repeated frames, because the renderer diffs them by position within
                // the loop. Adding, removing or reordering entries in Sections changes the output
                // here with no other edits needed.
                foreach (var section in Sections)
                {
                    content.OpenComponent<MudText>(18);
                    // Passes the typography from the tuple straight through. That typography is
                    // the only visual difference between headings and paragraphs.
                    content.AddAttribute(19, "Typo", section.Typo);
                    // Sends the text through Markup, so the <br> tags in the Sections strings
                    // become real line breaks.
                    content.AddAttribute(20, "ChildContent", Markup(section.Markup));
                    content.CloseComponent();
                }
            }));
            page.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps a string in a fragment that inserts it with AddMarkupContent, which writes the HTML
    /// unescaped. Sequence 0 is enough because each returned fragment builds its own single-frame
    /// subtree.
    /// </summary>
    private static RenderFragment Markup(string markup) => text => text.AddMarkupContent(0, markup);

    /// <summary>
    /// Function to update site meta tags (uses js function)
    /// </summary>
    protected override async void OnAfterRender(bool firstRender)
    {
        // Runs the base implementation before this method's own work, keeping the base class
        // behaviour in place.
        base.OnAfterRender(firstRender);
        // Runs only after the first render. The StateHasChanged request below triggers a later
        // render where firstRender is false, so the JavaScript call is not repeated and no render
        // loop forms.
        if (firstRender)
        {
            // Any exception from the localizer lookup, the JavaScript call or the re-render
            // request is caught and dropped. The page still shows, but without the updated meta
            // tags.
            try
            {
                // Reads the same key as the page title. If no resource matches, the standard
                // localizer returns the key itself as the value, so the JavaScript function still
                // receives a non-empty string.
                LocalizedString lable = localizer["PrivacyPolicy"];
                // Calls a browser-side function named updateMetaTags with the localized title as
                // its only argument. This is done here rather than during rendering because
                // JavaScript interop is only usable after the component has rendered.
                await Js.InvokeVoidAsync("updateMetaTags", lable.Value);
                // Asks for one more render through the renderer's dispatcher after the meta
                // update. The await continuation may not run in the renderer's context, so calling
                // StateHasChanged directly there is not used.
                await InvokeAsync(StateHasChanged);
            }
            catch { }
        }
    }

    /// <summary>
    /// Set by the framework through dependency injection. The null-forgiving initializer only
    /// satisfies nullable analysis and is replaced before OnAfterRender uses it.
    /// </summary>
    [Inject]
    private IJSRuntime Js { get; set; } = null!;
    /// <summary>
    /// The localizer is typed to the WasmResource resource set. Both the render tree and
    /// OnAfterRender look up the "PrivacyPolicy" key from it.
    /// </summary>
    [Inject]
    IStringLocalizer<WasmResource> localizer { get; set; } = null!;
}
