/*
 * Builds a feedback email holding device details and a summary of the controllers found in the
 * session, then hands it to the messaging plugin if the device can send mail. SendEmailAsync
 * builds the message first. Building the message builds the body, and the body calls
 * GenerateControllerInfoAsync, which counts controller kinds and lists firmware versions fetched
 * from the firmware update service. So the whole message, firmware query included, is built even
 * when sending turns out not to be possible.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Veldafen.Services.Data;
using Plugin.Messaging;
using System.Collections.Generic;
using System.Linq;

namespace Veldafen.Services.Email
{
    public class EmailService : IEmailService
    {
        private readonly IInfoService _infoService;
        private readonly ISessionData _sessionData;
        private readonly IVeldafenFirmwareUpdateService _veldafenFirmwareUpdateService;
        private readonly IEmailTask _emailMessenger;

        public EmailService(IInfoService infoService, ISessionData sessionData, IEmailTask emailMessenger, IVeldafenFirmwareUpdateService veldafenFirmwareUpdateService)
        {
            _infoService = infoService;
            _sessionData = sessionData;
            _emailMessenger = emailMessenger;
            _veldafenFirmwareUpdateService = veldafenFirmwareUpdateService;
        }

        public async Task<bool> SendEmailAsync()
        {
            var emailMessage = await BuildFeedbackEmailAsync();

            // When mail can't be sent, the built message is dropped and false is returned. A true
            // result only means the message was handed over.
            if (!_emailMessenger.CanSendEmail)
                return false;
            _emailMessenger.SendEmail(emailMessage);

            return true;
        }

        internal async Task<IEmailMessage> BuildFeedbackEmailAsync()
        {
            const string emailRecipient = "VeldafenFeedback@vendor.example";

            var emailBody = await GenerateFeedbackEmailBodyAsync();

            return new EmailMessageBuilder().To(emailRecipient)
                                            .Subject("Veldafen Feedback")
                                            .Body(emailBody)
                                            .Build();
        }

        private async Task<string> GenerateFeedbackEmailBodyAsync()
        {

            var controllerInfo = await GenerateControllerInfoAsync();

            var emailBodyBuilder = new StringBuilder();
            emailBodyBuilder.AppendLine("Feedback:");
            // Leaves five empty lines under the heading, before the device block starts.
            emailBodyBuilder.Append(string.Concat(Enumerable.Repeat(Environment.NewLine, 5)));
            
            emailBodyBuilder.AppendLine("----- Please do not delete device information -----");
            emailBodyBuilder.AppendLine($"Device Platform = {_infoService.DevicePlatform}");
            emailBodyBuilder.AppendLine($"Device Model = {_infoService.DeviceModel}");
            emailBodyBuilder.AppendLine($"OS Version = {_infoService.OSVersion}");
            emailBodyBuilder.AppendLine($"Device ID = {_infoService.DeviceId}");
            emailBodyBuilder.AppendLine($"Package Name = {_infoService.PackageName}");
            emailBodyBuilder.AppendLine($"Device Screen Height = {_infoService.DeviceScreenHeight}");
            emailBodyBuilder.AppendLine($"Device Screen Width = {_infoService.DeviceScreenWidth}");
            emailBodyBuilder.AppendLine($"App Version = {_infoService.AppVersionName}");
            // The controller block comes back without its last character, and this AppendLine
            // supplies its closing newline.
            emailBodyBuilder.AppendLine(controllerInfo);

            return emailBodyBuilder.ToString();
        }

        internal async Task<string> GenerateControllerInfoAsync()
        {
            // Covers a null session object as well as a null or empty list. The message returned
            // then stands in for the whole controller block.
            if (_sessionData?.ControllersFound == null || _sessionData.ControllersFound.Count == 0)
            {
                return $"ControllersFound collection was null or empty";
            }

            var colorControllerCount = 0;
            var monochromeControllerCount = 0;
            var veldafenTwoControllerCount = 0;

            foreach (var controller in _sessionData.ControllersFound)
            {
                // The Lxtwo count is kept apart from the color/monochrome split, so one controller
                // can add to two counts. Example: one Lxtwo color controller, one color controller
                // and one monochrome controller give 2 color, 1 monochrome and 1 Veldafen Two.
                if (controller.VeldafenControllerType == Models.ControllerType.Lxtwo)
                {
                    veldafenTwoControllerCount++;
                }

                if (controller.IsColorController)
                    colorControllerCount++;
                else
                    monochromeControllerCount++;
            }

            // Fetched once for all controllers. A null result leaves every controller line as n/a.
            var controllerFirmwareDictionary = await _veldafenFirmwareUpdateService.GetFirmwareVersionsForAllControllersAsync();

            var controllerInfoBuilder = new StringBuilder();
            controllerInfoBuilder.AppendLine($"Number of Color Controllers = {colorControllerCount}");
            controllerInfoBuilder.AppendLine($"Number of Monochrome Controllers = {monochromeControllerCount}");
            controllerInfoBuilder.AppendLine($"Number of Veldafen Two Controllers = {veldafenTwoControllerCount}");
            controllerInfoBuilder.AppendLine("Controllers:");

            foreach (var controller in _sessionData.ControllersFound)
            {
                controllerInfoBuilder.Append($"[{controller.Name}]: ");
                // Entries are matched by IP address, not by object, so a firmware key only needs
                // the same address as the session controller.
                if (controllerFirmwareDictionary != null && controllerFirmwareDictionary.Any(kvp => kvp.Key.IpAddress == controller.IpAddress))
                {
                    // When two entries share an address, the first one found is shown.
                    var firmwareInfo = controllerFirmwareDictionary.FirstOrDefault(kvp => kvp.Key.IpAddress == controller.IpAddress);
                    controllerInfoBuilder.Append($"Chassis={firmwareInfo.Value.Chassis}, ");
                    controllerInfoBuilder.Append($"FpApp={firmwareInfo.Value.FpApp}, ");
                    controllerInfoBuilder.Append($"FpBoot={firmwareInfo.Value.FpBoot}, ");
                    controllerInfoBuilder.Append($"WifiApp={firmwareInfo.Value.WiFiApp}, ");
                    controllerInfoBuilder.Append($"WifiBoot={firmwareInfo.Value.WiFiBoot}, ");
                    controllerInfoBuilder.AppendLine($"WifiChip={firmwareInfo.Value.WiFiChip}");
                }
                else
                {
                    controllerInfoBuilder.AppendLine("n/a");
                }
            }

            var extraCharacterToRemove = 1;
            // Drops the last character of the newline left by the final AppendLine in the loop.
            controllerInfoBuilder.Remove(controllerInfoBuilder.Length - extraCharacterToRemove, extraCharacterToRemove);


            return controllerInfoBuilder.ToString();
        }
    }
}
