/*
 * Stand-in for the camera and its vendor library QHYCAM.dll: a plain simulated camera with only
 * the functions the driver calls. Build: gcc -shared -fPIC -o libQHYCAM.so QHYCAM.c
 *
 * The image is a ramp: the sample in line l, column c of a readout is
 * 16 * Offset + Gain + (SKIP_TOP + l) + c, sent high byte first.
 * The sensor starts at 25 C and TempControl moves it one degree toward the target per call, or
 * toward 25 C when maxPWM is 0 (cooler off).
 * Each vendor request is reported on stderr; request 0xC1 moves the filter wheel.
 */
#include <stdint.h>
#include <stdio.h>
#include <time.h>
#include <unistd.h>

/* Laid out as the driver's struct CCDREG; devname is marshalled as a char pointer. */
typedef struct
{
    const char *devname;
    uint8_t Gain;
    uint8_t Offset;
    uint32_t Exptime;
    uint8_t HBIN;
    uint8_t VBIN;
    uint16_t LineSize;
    uint16_t VerticalSize;
    uint16_t SKIP_TOP;
    uint16_t SKIP_BOTTOM;
    uint16_t LiveVideo_BeginLine;
    uint16_t AnitInterlace;
    uint8_t MultiFieldBIN;
    uint8_t AMPVOLTAGE;
    uint8_t DownloadSpeed;
    uint8_t TgateMode;
    uint8_t ShortExposure;
    uint8_t VSUB;
    uint8_t CLAMP;
    uint8_t TransferBIT;
    uint8_t TopSkipNull;
    uint16_t TopSkipPix;
    uint8_t MechanicalShutterMode;
    uint8_t DownloadCloseTEC;
    uint8_t SDRAM_MAXSIZE;
    uint16_t ClockADJ;
    uint8_t Trig;
    uint8_t MotorHeating;
    uint8_t WindowHeater;
    uint8_t ADCSEL;
} CCDREG;

static CCDREG reg;
static double exposureEnd;
static volatile int exposing;
static double sensorTemp = 25.0;
static uint8_t filterPosition;

static double now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

uint8_t openCamera(const char *devname)
{
    return 1;
}

uint8_t closeCamera(const char *devname)
{
    exposing = 0;
    return 1;
}

/* Firmware 2-3-5. */
void getCameraCode(const char *devname, uint8_t *buffer)
{
    buffer[0] = 0x23;
    buffer[2] = 5;
}

void sendRegisterQHYCCDOld(CCDREG r, uint32_t P_Size, uint32_t *Total_P, uint32_t *PatchNumber)
{
    uint32_t bytes = (uint32_t)r.LineSize * r.VerticalSize * 2;

    reg = r;
    *Total_P = (bytes + P_Size - 1) / P_Size;
    *PatchNumber = *Total_P * P_Size - bytes;
}

void beginVideo(const char *devname)
{
    exposureEnd = now() + reg.Exptime / 1000.0;
    exposing = 1;
}

void sendForceStop(const char *devname)
{
    exposing = 0;
}

void sendAbortCapture(const char *devname)
{
    exposing = 0;
}

/* Waits for the exposure to end, then sends the image packet by packet. */
uint8_t readUSB2B(const char *devname, uint32_t P_size, uint32_t Total_P, uint8_t *ImgData, uint32_t *Posi)
{
    uint32_t bytes = (uint32_t)reg.LineSize * reg.VerticalSize * 2;
    uint32_t i = 0;

    while (exposing && now() < exposureEnd)
        usleep(1000);
    exposing = 0;
    for (uint32_t p = 0; p < Total_P; p++)
    {
        for (; i < bytes && i < (p + 1) * P_size; i += 2)
        {
            uint32_t l = i / 2 / reg.LineSize, c = i / 2 % reg.LineSize;
            uint16_t sample = 16 * reg.Offset + reg.Gain + (reg.SKIP_TOP + l) + c;
            ImgData[i] = sample >> 8;
            ImgData[i + 1] = sample & 0xFF;
        }
        *Posi = p + 1;
        usleep(1000);
    }
    return 1;
}

uint8_t vendTXD(const char *devname, uint8_t req, uint8_t length, uint8_t *data)
{
    if (req == 0xC1)
    {
        filterPosition = data[0];
        fprintf(stderr, "QHYCAM stand-in: vendTXD 0xC1 %d: filter wheel moves to %d\n", data[0], filterPosition);
    }
    else
        fprintf(stderr, "QHYCAM stand-in: vendTXD 0x%02X, %d bytes\n", req, length);
    return 1;
}

/* The PWM needed to hold the target against 25 C ambient, capped at maxPWM. */
void TempControl(const char *devname, double targetTemp, uint8_t maxPWM, double *currentTemp, uint8_t *currentPWM)
{
    double pwm = (25.0 - targetTemp) * 8;

    if (maxPWM == 0)
        targetTemp = 25.0;
    if (sensorTemp > targetTemp + 1)
        sensorTemp -= 1;
    else if (sensorTemp < targetTemp - 1)
        sensorTemp += 1;
    else
        sensorTemp = targetTemp;
    *currentTemp = sensorTemp;
    *currentPWM = pwm < 0 ? 0 : pwm > maxPWM ? maxPWM : (uint8_t)pwm;
}
